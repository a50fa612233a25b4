/*
 * Edits an existing procedure definition. It gets an edit context for the folder and procedure
 * from the procedure definition service, then opens a procedure editor dialog bound to that
 * context. Execute passes folderID as the folder and entityID as the procedure ID to ExecDelegate
 * through SilverInvoker.SafeExecuteAsync, along with the handler itself. The delegate fetches the
 * context ID first, then uses SilverDispatcher.Send to build and show the dialog. Completion is
 * reported only when the dialog closes with a true result and also reports itself as confirmed.
 */
using System;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.DatabaseIntegration;
using DecisionsFramework.ServiceLayer.Services.DatabaseIntegration.Actions;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.SL;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using Welnotec.Core.Helpers;
using Welnotec.Designers.DatabaseIntegration.Dialogs;

namespace Welnotec.Host.Actions.Handlers
{
    public class EditProcedureDefinitionActionHandler : BaseActionHandler
    {
        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            if (entityTypeName == null) throw new ArgumentNullException("entityTypeName");
            if (!(action is EditProcedureDefinition)) throw new ArgumentException("action must be an EditProcedureDefinition");

            SilverInvoker.SafeExecuteAsync(ExecDelegate, userContext, folderID, entityID, this);
        }

        /// <summary>
        /// Static, so the handler instance is passed in, and the Closed callback calls
        /// OnExecutionCompleted through it.
        /// </summary>
        private static void ExecDelegate(AbstractUserContext userContext, string folderId, 
            string procId, EditProcedureDefinitionActionHandler handler)
        {
            // The context comes from both IDs, so the dialog opens on the existing procedure
            // instead of a new one; this call finishes before any UI work starts.
            var contextID = SilverServices.DatabaseProcedureDefinitionService
                .GetEditContextId(userContext, folderId, procId);
            SilverDispatcher.Send(() => SilverInvoker.SafeExecute(() =>
            {
                ProcedureEditDialog window =
                    new ProcedureEditDialog(contextID);
                window.Closed += (sender, e) =>
                                     {
                                         var result = window.DialogResult;
                                         // A null or false DialogResult leaves the action
                                         // uncompleted; IsConfirmed must also be true.
                                         if(result != null && (bool)result)
                                         {
                                             if (window.IsConfirmed)
                                                 handler.OnExecutionCompleted();
                                         }                                         
                                     };
                window.WindowTitle = "Edit Procedure Definition";
                window.CanResize = true;
                window.Show();
            }));
        }
    }
}
