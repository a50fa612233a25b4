/*
 * Asks the user to confirm in an OK/Cancel dialog and, only on confirmation, clears the client
 * session logs and reports the action as completed.
 */
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer.Actions;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.Logging;
using System.Windows.Controls;

namespace Welnotec.Host.Actions.Handlers
{
    public class ClearClientLogActionHandler : BaseActionHandler
    {
        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            OKCancelDialog dlg = new OKCancelDialog
            {
                WindowTitle = "Clear Client Logs",
                OKButtonText = "Ok",
                CancelButtonText = "Cancel",
                DialogContent = new TextBlock { Text = "Do you want to clear client logs ?" }
            };
            // Any close other than a confirmed one leaves the logs intact and does not call
            // OnExecutionCompleted.
            dlg.Closed += (a, b) =>
            {
                if (dlg.IsConfirmed)
                {
                    SilverLog.ClearSessionLogs();
                    OnExecutionCompleted();
                }
            };
            OnLayoutResized(200, 200);
            dlg.Show();
        }
    }
}
