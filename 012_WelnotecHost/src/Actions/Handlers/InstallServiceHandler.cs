/*
 * Shows an upload dialog limited by the action's flags to the allowed kinds of file, and sends the
 * selected file to the installer service off the UI thread. A Closing handler keeps the dialog
 * open while the user has confirmed without picking a file. The Closed handler then either starts
 * the install or, on cancel, ends the action at once.
 */
namespace Welnotec.Host.Actions.Handlers
{
    #region Namespaces

    using System.ComponentModel;

    using NorbeTix.UI;
    using NorbeTix.UI.Actions;
    using NorbeTix.UI.Controls;
    using NorbeTix.UI.Dialogs;

    using DecisionsFramework.Data.DataTypes;
    using DecisionsFramework.ServiceLayer.Actions;
    using DecisionsFramework.ServiceLayer.Actions.Common;
    using DecisionsFramework.ServiceLayer.Services.ServiceManagement;
    using DecisionsFramework.ServiceLayer.Utilities;

    using Welnotec.Core.Helpers;
    using Welnotec.Host.Actions.UI;

    #endregion

    public class InstallServiceHandler : BaseActionHandler
    {
        #region Methods

        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            // A direct cast, so an action of any other type throws InvalidCastException before any
            // UI is shown.
            var actionData = (InstallServiceAction)action;

            var dialog = new UploadServiceDialog();
            dialog.SetupDialog(
                "Upload", 
                "Select file to upload :", 
                actionData.AllowServiceDLL, 
                actionData.AllowWebDLL, 
                actionData.AllowSilverLightDLL, 
                actionData.AllowWebPages);

            // Closing runs before Closed, so the check for a missing file can still cancel the
            // close and keep the dialog open.
            dialog.Closing += this.dialog_Closing;
            dialog.Closed += (a, b) =>
                {
                    // Only an explicit true result installs; a null or false result goes to the
                    // cancel branch.
                    if (dialog.DialogResult.HasValue && dialog.DialogResult.Value)
                    {
                        var install = dialog.GetInstallType();
                        var file = dialog.GetFile();

                        // Install type and file are read on the UI thread first; only the service
                        // call runs asynchronously.
                        SilverInvoker.SafeExecuteAsync(
                            () =>
                                {
                                    try
                                    {
                                        this.InstallService(userContext, install, file);
                                    }
                                    catch (System.Exception ex)
                                    {
                                        SilverErrorPopup.ShowException(ex);
                                    }

                                    // Completion is raised on the UI thread whether the install
                                    // succeeded or failed.
                                    SilverInvoker.SafeExecuteUI(this.OnExecutionCompleted);
                                });
                    }
                    else
                    {
                        this.OnExecutionCompleted();
                    }
                };

            this.OnLayoutResized(200, 200);
            dialog.Show();
        }

        private void dialog_Closing(object sender, CancelEventArgs e)
        {
            var dlg = (UploadServiceDialog)sender;
            // The check applies only to a confirming close; cancelling with no file selected is
            // allowed.
            if (dlg.IsConfirmed)
            {
                var file = dlg.GetFile();
                if (file == null)
                {
                    SilverInvoker.SafeExecuteUI(() => 
                        { 
                            MessageDialog.Show("Select File", "File is a compulsory field", MessageDialogButton.Close, MessageDialogIcon.Warning, null);
                        });

                    // Cancelling the event keeps the dialog open, so Closed never fires without a
                    // file after a confirmation.
                    e.Cancel = true;
                }
            }
        }

        public void InstallService(AbstractUserContext user, InstallType install, FileData file)
        {
            SilverServices.InstallerService.InstallService(user, null, null, install, file);
        }
        #endregion
    }
}
