/*
 * Edits an existing table definition by showing a table definition dialog for a database folder
 * and table ID, and reports completion when the dialog closes with a true result. Execute passes
 * folderID as the folder and entityID as the table. ShowSelectTableWizard re-sends itself through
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
    public class EditTableDefinitionActionHandler : BaseActionHandler
    {
        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            if (entityTypeName == null) throw new ArgumentNullException("entityTypeName");
            if (string.IsNullOrEmpty(entityID)) throw new ArgumentNullException("entityID");
            if (!(action is EditTableDefininion)) throw new ArgumentException("action must be an EditTableDefininion");

            // folderID is passed on without the null or empty check that entityID gets.
            ShowSelectTableWizard(folderID, entityID);
        }

        public void ShowSelectTableWizard(string databaseFolderId, string tableId)
        {
            if (!SilverDispatcher.IsOnUIThread)
            {
                // Re-invokes this method with both IDs through the dispatcher and returns early.
                SilverDispatcher.Send(ShowSelectTableWizard, databaseFolderId, tableId);
                return;
            }

            var window = new TableDefinitionDialog(databaseFolderId, tableId);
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
