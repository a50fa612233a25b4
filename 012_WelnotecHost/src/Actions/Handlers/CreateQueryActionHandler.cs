/*
 * Creates a query definition by opening a query definition window for a database, and saves
 * through the query definition service when the window calls back with a context ID. Execute
 * passes the entity ID on as the database ID. ShowCreateQueryWizard moves itself onto the UI
 * thread before it builds the window. CreateInvoker is the window's callback. It must run off the
 * UI thread, saves the query from the given context, shows an error popup if the save throws, and
 * then sends OnExecutionCompleted to the dispatcher. Closing the window with a true result also
 * raises OnExecutionCompleted.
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
    public class CreateQueryActionHandler : BaseActionHandler
    {
        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            if (entityTypeName == null) throw new ArgumentNullException("entityTypeName");
            if (string.IsNullOrEmpty(entityID)) throw new ArgumentNullException("entityID");
            if (!(action is CreateQueryDefininion)) throw new ArgumentException("action must be an CreateQueryDefininion");

            ShowCreateQueryWizard(entityID);
        }

        public void ShowCreateQueryWizard(string databaseId)
        {
            if (!SilverDispatcher.IsOnUIThread)
            {
                // Re-invokes this method with the same databaseId through the dispatcher and
                // returns, so the window is built only on the UI thread.
                SilverDispatcher.Send(ShowCreateQueryWizard, databaseId);
                return;
            }

            var window = new QueryDefinition(databaseId, CreateInvoker);
            window.Closed += (sender, e) =>
            {
                var result = window.DialogResult;
                if (result != null && (bool)result)
                {
                    OnExecutionCompleted();
                }

            };
            window.CanResize = true;
            window.Show();

        }

        /// <summary>
        /// The guard means the window has to call this from a non-UI thread; a call on the UI
        /// thread throws before anything is saved. The method returns true on success and false
        /// after a caught exception.
        /// </summary>
        private bool CreateInvoker(string contextId)
        {
            if(SilverDispatcher.IsOnUIThread)
                throw new InvalidOperationException("This method cannot be called on the UI thread.");

            bool retVal = true;
            try
            {
                var service = SilverServices.QueryDefinitionService;
                service.SaveQueryFromContext(SilverServices.Context, contextId);
            }
            catch (Exception exc)
            {
                // The exception is not rethrown; the failure reaches the caller only as the false
                // return value.
                SilverErrorPopup.ShowException("Create Query", 
                    string.Format("Error while creating Query: {0}" , exc.Message),
                    exc);
                retVal = false;
            }

            // This runs after both success and failure, so completion is signalled whatever retVal
            // is. The Closed handler can signal it again if the window then closes with a true
            // result.
            SilverDispatcher.Send(OnExecutionCompleted);

            return retVal;
        }
    }
}
