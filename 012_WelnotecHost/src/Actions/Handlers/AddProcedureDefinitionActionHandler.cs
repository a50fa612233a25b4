/*
 * Creates a procedure definition by getting an edit context from the procedure definition service
 * for a folder and opening a procedure editor dialog bound to that context. Execute checks its
 * arguments and passes ExecDelegate to SilverInvoker.SafeExecuteAsync, with the entity ID as the
 * folder and the handler itself as the last argument. The delegate fetches the context ID first,
 * then uses SilverDispatcher.Send to build, title and show the dialog. The handler reports
 * completion only when the dialog closes with a true result and also reports itself as confirmed.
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
using Welnotec.Core.Helpers;
using Welnotec.Designers.DatabaseIntegration.Controls;
using Welnotec.Designers.DatabaseIntegration.Dialogs;

namespace Welnotec.Host.Actions.Handlers
{
    public class AddProcedureDefinitionActionHandler : BaseActionHandler
    {
        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            if (entityTypeName == null) throw new ArgumentNullException("entityTypeName");
            if (!(action is CreateProcedureDefininion)) throw new ArgumentException("action must be an AddProcedureDefinitionActionHandler");

            SilverInvoker.SafeExecuteAsync(ExecDelegate, userContext, entityID, this);
        }

        /// <summary>
        /// Static, so the handler instance arrives as a parameter, and the Closed callback calls
        /// OnExecutionCompleted through it.
        /// </summary>
        private static void ExecDelegate(AbstractUserContext userContext, string folderId, AddProcedureDefinitionActionHandler handler)
        {
            // The service call runs before any dialog is built; the context ID it returns is
            // captured by the lambda below and given to the dialog.
            var contextID = SilverServices.DatabaseProcedureDefinitionService
                .GetContextId(userContext, folderId);
            SilverDispatcher.Send(() => SilverInvoker.SafeExecute(() =>
            {
                ProcedureEditDialog window =
                    new ProcedureEditDialog(contextID);
                window.Closed += (sender, e) =>
                                     {
                                         var result = window.DialogResult;
                                         // DialogResult is a nullable bool, so a null result and a
                                         // false result both leave the action uncompleted;
                                         // IsConfirmed must then also be true.
                                         if(result != null && (bool)result)
                                         {
                                             if(window.IsConfirmed)
                                                 handler.OnExecutionCompleted();
                                         }                                         
                                     };
                window.WindowTitle = "Create Procedure Definition";
                window.CanResize = true;
                window.Show();
            }));
        }
    }
}
