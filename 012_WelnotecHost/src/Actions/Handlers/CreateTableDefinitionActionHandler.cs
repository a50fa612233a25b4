/*
 * Creates a table definition by showing a table definition dialog for the database folder given as
 * the entity ID, and reports completion when the dialog closes with a true result. Execute checks
 * its arguments, then calls ShowSelectTableWizard. That method re-sends itself through
 * SilverDispatcher when it is called off the UI thread, so the dialog is only constructed on the
 * UI thread.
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
    public class CreateTableDefinitionActionHandler : BaseActionHandler
    {
        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            if (entityTypeName == null) throw new ArgumentNullException("entityTypeName");
            if (string.IsNullOrEmpty(entityID)) throw new ArgumentNullException("entityID");
            if (!(action is CreateTableDefininion)) throw new ArgumentException("action must be an CreateTableDefininion");

            // The entity ID is used as the database folder ID; folderID is ignored.
            ShowSelectTableWizard(entityID);
        }

        public void ShowSelectTableWizard(string databaseFolderId)
        {
            if (!SilverDispatcher.IsOnUIThread)
            {
                // Re-invokes this method with the same folder ID through the dispatcher and
                // returns early.
                SilverDispatcher.Send(ShowSelectTableWizard, databaseFolderId);
                return;
            }

            var window = new TableDefinitionDialog(databaseFolderId);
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
