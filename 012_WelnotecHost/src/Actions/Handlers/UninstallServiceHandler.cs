/*
 * Asks the user to confirm uninstalling the service named by the entity ID and, on Yes, uninstalls
 * it through InstallerService in a background call. Every outcome ends in OnExecutionCompleted. No
 * completes at once, and Yes completes on the UI thread after the uninstall attempt, whether it
 * succeeded or threw.
 */
using NorbeTix.UI.Controls;
using NorbeTix.UI.Dialogs;
using static NorbeTix.UI.SilverServices;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.ServiceManagement;
using DecisionsFramework.ServiceLayer.Utilities;
using Welnotec.Core.Helpers;

namespace Welnotec.Host.Actions.Handlers
{

    public class UninstallServiceHandler : BaseActionHandler
    {
        /// <summary>
        /// Completion arrives later through the dialog callback, not when this method returns.
        /// </summary>
        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            // Ensure we have a window
            OnLayoutResized(200, 200);

            // Prompt user to confirm uninstall
            MessageDialog.Question(
                message: "Are you sure you want to uninstall service " + entityID + "?",
                buttonset: MessageDialogButton.YesNo,
                messageClosed: (sender, args) =>
                {
                    // Only Yes proceeds; any other result goes to the else branch and completes
                    // without uninstalling.
                    if (args.MessageDialogResult == MessageDialogButton.Yes)
                    {
                        SilverInvoker.SafeExecuteAsync(() =>
                        {
                            // Uninstall service; a failure is shown and logged, and execution still completes
                            try
                            {
                                // The entity ID is passed as the service identifier, with the
                                // InternalProvider install type.
                                InstallerService.UninstallService(userContext, InstallType.InternalProvider, entityID);
                            }
                            catch (System.Exception ex)
                            {
                                SilverErrorPopup.ShowException(ex);
                            }

                            // Continue execution on UI thread
                            SilverInvoker.SafeExecuteUI(OnExecutionCompleted);
                        });
                    }
                    else OnExecutionCompleted();
                }
                );
        }
    }
}
