/*
 * Edits an existing query by opening the query definition window for a database and query ID, and
 * saves through the query definition service when the window calls back with a context ID. Execute
 * passes folderID as the database ID and entityID as the query ID. ShowEditQueryWizard moves
 * itself onto the UI thread before it builds the window. CreateInvoker must run off the UI thread.
 * It saves from the context, shows an error popup if the save throws, and then sends
 * OnExecutionCompleted to the dispatcher. Closing the window with a true result also raises
 * OnExecutionCompleted.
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
using Welnotec.Designers.DatabaseIntegration.Controls;

namespace Welnotec.Host.Actions.Handlers
{
    public class EditQueryActionHandler : BaseActionHandler
    {
        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            if (entityTypeName == null) throw new ArgumentNullException("entityTypeName");
            if (string.IsNullOrEmpty(entityID)) throw new ArgumentNullException("entityID");
            if (!(action is EditQueryDefinition)) throw new ArgumentException("action must be an EditQueryDefininion");

            // folderID is not checked here, unlike entityID, and it becomes the database ID.
            ShowEditQueryWizard(folderID, entityID);
        }

        public void ShowEditQueryWizard(string databaseId, string queryId)
        {
            if (!SilverDispatcher.IsOnUIThread)
            {
                // Re-invokes this method with both IDs through the dispatcher and returns, so the
                // window is built only on the UI thread.
                SilverDispatcher.Send(ShowEditQueryWizard, databaseId, queryId);
                return;
            }

            var window = new QueryDefinition(databaseId, queryId, CreateInvoker);
            window.Closed += (sender, e) =>
            {
                var result = window.DialogResult;
                if (result != null && (bool)result)
                {
                    OnExecutionCompleted();
                }

            };
            window.WindowTitle = "Edit Query";
            window.CanResize = true;
            window.Show();

        }

        /// <summary>
        /// Editing saves through the same SaveQueryFromContext call as creation; only the error
        /// text differs. A call on the UI thread throws before anything is saved.
        /// </summary>
        private bool CreateInvoker(string contextId)
        {
            if (SilverDispatcher.IsOnUIThread)
                throw new InvalidOperationException("This method cannot be called on the UI thread.");

            bool retVal = true;
            try
            {
                var service = SilverServices.QueryDefinitionService;
                service.SaveQueryFromContext(SilverServices.Context, contextId);
            }
            catch (Exception exc)
            {
                // The exception is not rethrown; the caller sees the failure only as a false
                // return value.
                SilverErrorPopup.ShowException("Update Query", 
                    string.Format("Error while updating Query: {0}", exc.Message),
                    exc);
                retVal = false;
            }

            // This runs after both success and failure, and the Closed handler can raise
            // completion again if the window then closes with a true result.
            SilverDispatcher.Send(OnExecutionCompleted);

            return retVal;
        }

    }
}
