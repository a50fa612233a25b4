/*
 * Shows the database definition creation wizard and reports completion when the wizard closes with
 * a true result. Execute checks its arguments but passes none of them to the wizard.
 * ShowDatabaseCreateWizard re-sends itself through SilverDispatcher when it is called off the UI
 * thread, so the window is only constructed on the UI thread.
 */
using System;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.DatabaseIntegration;
using DecisionsFramework.ServiceLayer.Services.DatabaseIntegration.Actions;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.SL;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using Welnotec.Designers.DatabaseIntegration.Dialogs;

namespace Welnotec.Host.Actions.Handlers
{
    public class CreateDatabaseActionHandler : BaseActionHandler
    {
        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            if (entityTypeName == null) throw new ArgumentNullException("entityTypeName");
            // entityID must be non-empty even though the wizard is opened without it.
            if (string.IsNullOrEmpty(entityID)) throw new ArgumentNullException("entityID");
            if (!(action is CreateDatabaseAction)) throw new ArgumentException("action must be an CreateDatabaseAction");

            ShowDatabaseCreateWizard();
        }

        public void ShowDatabaseCreateWizard()
        {
            if (!SilverDispatcher.IsOnUIThread)
            {
                // Re-runs this method through the dispatcher and returns, so the code below runs
                // only when IsOnUIThread is true.
                SilverDispatcher.Send(ShowDatabaseCreateWizard);
                return;
            }

            var window = new DatabaseDefinitionCreateWizard();
            window.Closed += (sender, e) =>
            {
                var result = window.DialogResult;
                // A null or false DialogResult skips OnExecutionCompleted.
                if (result != null && (bool)result)
                {
                    OnExecutionCompleted();
                }

            };
            window.CanResize = true;
            window.Show();
        }
    }
}
