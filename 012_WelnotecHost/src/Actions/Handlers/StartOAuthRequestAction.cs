/*
 * Starts the flow for creating and storing OAuth credentials. Execute checks its arguments, keeps
 * the action as a CreateOAuthTokenAction and reads the portal settings on a background thread. A
 * base URL containing localhost first shows a warning whose close leads on to the credentials
 * dialog; any other URL goes straight there. ShowStartOAuthRequestDialog loads every provider off
 * the UI thread, then builds the provider control inside an OK/Cancel dialog on the UI thread.
 * OnExecutionCompleted is called only when that dialog closes with a true result.
 */
using System;
using Decisions.OAuth;
using Decisions.OAuth.SL;
using NorbeTix.UI.Dialogs;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.Portal;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.SL;
using Welnotec.Core.Helpers;

namespace Welnotec.Host.Actions.Handlers
{
    public class StartOAuthRequestAction : BaseActionHandler
    {
        /// <summary>
        /// Null when the action passed to Execute is not a CreateOAuthTokenAction, and in that case
        /// the credentials dialog is never shown.
        /// </summary>
        private CreateOAuthTokenAction OAuthAction;
        private string EntityId;
        private string EntityTypeName;

        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID) {
            if (entityTypeName == null) throw new ArgumentNullException("entityTypeName");
            if (string.IsNullOrEmpty(entityID)) throw new ArgumentNullException("entityID");
            // Kept in fields only after both argument checks pass.
            EntityId = entityID;
            EntityTypeName = entityTypeName;

            OAuthAction = action as CreateOAuthTokenAction;
            // The settings request runs off the UI thread; only the warning display is marshalled
            // back to it.
            SilverDispatcher.StartSafeThread(() =>
            {
                var settingsService = new PortalSettingsServiceClient();
                var portalSettings = settingsService.GetDecisionsSettingInfo(userContext);
                // A plain substring test, so any base URL that contains the text localhost
                // anywhere gets the warning.
                if (portalSettings.PortalBaseURL.Contains("localhost"))
                {
                    SilverInvoker.SafeExecuteUI(() =>
                    {
                        const string message = "Your portal is setup using localhost in the URL. OAuth requires an externally addressable server and may not work.  Please change your settings and restart.";
                        MessageDialog.Show(MessageDialog.ApplicationName,
                                           message,
                                           buttonSet: MessageDialogButton.OK,
                                           icon: MessageDialogIcon.Exclamation,
                                           messageClosed: WarnDialogClosed);
                    });
                }
                else
                {
                    ShowStartOAuthRequestDialog();
                }
            });
        }

        private void OAuthDialogClosed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The warning offers only OK, so closing it always continues to the credentials dialog.
        /// </summary>
        private void WarnDialogClosed(MessageDialogBase sender, MessageDialogEventArgs args)
        {
            ShowStartOAuthRequestDialog();
        }

        private void ShowStartOAuthRequestDialog()
        {
            // Called from the UI thread, the method restarts itself on a new thread so the
            // provider request does not run on the UI thread; the second pass takes the else
            // branch.
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread(ShowStartOAuthRequestDialog);
            }
            else
            {
                var provSvcClient = new OAuthTokenServiceClient();
                var allProviders = provSvcClient.GetAllProviders();

                SilverInvoker.SafeExecuteUI(() =>
                {
                    if (OAuthAction != null)
                    {
                        var control = new StartOAuthRequest();
                        control.SetProviders(allProviders);

                        var dialog = new OKCancelDialog() { CanResize = true, CanMaximize = true };
                        const string DialogTitle = "Create and Store OAuth Credentials";
                        dialog.SetupDialog(DialogTitle, string.Empty, control);
                        dialog.Show();
                        // Cancel or any other non-true result leaves OnExecutionCompleted
                        // uncalled.
                        dialog.Closed += (a, b) =>
                        {
                            if (dialog.DialogResult == true)
                            {
                                OnExecutionCompleted();
                            }
                        };
                    }
                });
            }
        }
    }
}
