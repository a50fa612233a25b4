/*
 * Lock screen that asks the signed-in user to enter the password again before the portal is
 * unlocked. The constructor sets up the username area from the portal's relogin appearance setting
 * and shows the portal logo. Enter or the unlock button disables the inputs, reads the password on
 * the UI thread and hands it to PerformUnlock on a separate thread. That thread checks a typed
 * username when the setting asks for one and calls the lock service. It then closes the lock
 * window through the root visual holder, or re-enables the inputs and shows the error message.
 */
#region

using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Services.Accounts;
using DecisionsFramework.ServiceLayer.Services.Portal;
using DecisionsFramework.ServiceLayer.Services.PortalLock;
using NorbeTix.UI;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Providers;

#endregion

namespace Welnotec.Core.Layers {
    public partial class LockControl : UserControl {
        public LockControl() {
            InitializeComponent();

            // Accounts using UserInfo authentication are identified by UserIdentifier and all
            // others by EmailAddress; PerformUnlock makes the same choice.
            lblUsername.Text = LocalServicesHelper.AccountService.Account.AuthenticationType == UserAuthenticationType.UserInfo ? LocalServicesHelper.AccountService.Account.UserIdentifier : LocalServicesHelper.AccountService.Account.EmailAddress;

            PortalSettings portalSettings = LocalServicesHelper.PortalSettingsService.PortalSettings;

            // OnlyUsername hides every username element, TypeUsername asks for the name to be
            // typed, and Default shows it read-only; any other value keeps the visibility set in
            // markup.
            if (portalSettings.AutoLockReloginAppearance == AutoLockReloginAppearance.OnlyUsername) {
                lblUsernameLabel.Visibility = Visibility.Collapsed;
                lblUsername.Visibility = Visibility.Collapsed;
                txtUsername.Visibility = Visibility.Collapsed;
            }
            else if (portalSettings.AutoLockReloginAppearance == AutoLockReloginAppearance.TypeUsername) {
                lblUsernameLabel.Visibility = Visibility.Visible;
                lblUsername.Visibility = Visibility.Collapsed;
                txtUsername.Visibility = Visibility.Visible;
            }
            else if (portalSettings.AutoLockReloginAppearance == AutoLockReloginAppearance.Default) {
                lblUsernameLabel.Visibility = Visibility.Visible;
                lblUsername.Visibility = Visibility.Visible;
                txtUsername.Visibility = Visibility.Collapsed;
            }

            if (portalSettings.Logo != null) {
                byte[] logoInBytes = LocalServicesHelper.PortalSettingsService.PortalSettings.Logo;
                BitmapImage logoToImage = new BitmapImage();
                // The memory stream is not disposed here, because the bitmap reads its source from
                // it.
                logoToImage.SetSource(new MemoryStream(logoInBytes));
                imgLogo.Source = logoToImage;
            }

            Loaded += OnLockControlLoaded;
        }

        private void OnLockControlLoaded(object sender, RoutedEventArgs e) {
            // Unsubscribed at once so the initial focus is set only the first time the control is
            // loaded.
            Loaded -= OnLockControlLoaded;
        

            if (txtUsername.Visibility == Visibility.Visible)
                txtUsername.Focus();
            else if (txtPassword.Visibility == Visibility.Visible)
                txtPassword.Focus();
        }

        protected override void OnKeyUp(KeyEventArgs e) {
            base.OnKeyUp(e);

            // Key up bubbles from the text boxes, so Enter in either box starts the same unlock as
            // the button.
            if (e.Key == Key.Enter)
                OnUnlockButtonClick(btnUnlock, e);
        }

        private void OnLogoutButtonClick(object sender, RoutedEventArgs e) {
            LocalServicesHelper.NavigationService.Logout();
        }

        private void OnUnlockButtonClick(object sender, RoutedEventArgs e) {

            // Disabled before any work so the inputs stay locked while the unlock runs; each
            // failure path calls UnlockWindow to restore them.
            txtPassword.IsEnabled = false;
            btnUnlock.IsEnabled = false;
            btnLogout.IsEnabled = false;

            if (!SilverApplication.Current.IsSHMAvailable)
            {
                ShowException(new Exception("Application is disconnected. It will automatically reconnect when server will be available."));
                // As after a failed unlock, the user can try again (or log out).
                UnlockWindow();
            }
            else
            {
                // The password is read here on the UI thread and passed in, so the worker thread
                // does not have to touch the password box.
                SilverDispatcher.StartSafeThread(PerformUnlock, txtPassword.Password);
            }
        }

        /// <summary>
        /// Runs off the UI thread, so every control access goes through SilverDispatcher.Send.
        /// </summary>
        private void PerformUnlock(string password) {
            try {
                SilverDispatcher.Send(HideException);

                string username = LocalServicesHelper.AccountService.Account.AuthenticationType == UserAuthenticationType.UserInfo ? LocalServicesHelper.AccountService.Account.UserIdentifier : LocalServicesHelper.AccountService.Account.EmailAddress;

                PortalSettings portalSettings = LocalServicesHelper.PortalSettingsService.PortalSettings;

                if (portalSettings.AutoLockReloginAppearance == AutoLockReloginAppearance.TypeUsername) {
                    string txt = string.Empty;
                    SilverDispatcher.Send(() => txt = txtUsername.Text);

                    // Compared case-insensitively by lowering both sides, and a null text value
                    // counts as empty. Example: typing JDoe for the account jdoe passes.
                    if ((txt ?? string.Empty).ToLower() != username.ToLower())
                        throw new InvalidOperationException("Wrong username. Please type in the name of the currently logged in user.");
                }

                PortalLockServiceClient proxy = new PortalLockServiceClient();
                // Any exception from this call lands in the catch below, so its message is what
                // the user sees.
                proxy.UnLockPortal(SilverServices.Context, SilverApplication.AspNetSessionId, password);

                SilverDispatcher.Send(CloseWindow);
            }
            catch (Exception ex) {
                // The inputs are re-enabled first, so the user can retry or log out while the
                // error is shown.
                SilverDispatcher.Send(UnlockWindow);
                SilverDispatcher.Send(ShowException, ex);
            }
        }

        private void UnlockWindow() {
            txtPassword.IsEnabled = true;
            btnUnlock.IsEnabled = true;
            btnLogout.IsEnabled = true;
        }

        private void HideException() {
            lblError.Visibility = Visibility.Collapsed;
        }

        private void ShowException(Exception ex) {
            lblError.Text = ex.Message;
            lblError.Visibility = Visibility.Visible;
        }

        private void CloseWindow() {
            // If no holder is provided, the lock window stays open.
            RootVisualHolder holder = this.GetProvidedStuff<RootVisualHolder>();
            if (holder != null)
                holder.CloseLockWindow();
        }
     
    }
}
