/*
 * Holds the signed-in user's account and the list of accounts that user may impersonate, and
 * drives switching into and out of impersonation. InitializeService must run first: it subscribes
 * to the actions notification bus and loads the account and the impersonation list from the portal
 * setup info, and most properties read that list, which stays null until then. Impersonating or
 * cancelling moves to a background thread, builds a user context, fetches new portal setup info
 * with it, clears the caching service and restarts the portal. Cancelling records the impersonated
 * id so RecentImpersonations can list it by name later. When an action message names an Account
 * entity, the cached account is fetched again.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.Accounts;
using DecisionsFramework.ServiceLayer.Services.Caching;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Services.Portal;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.SL;
using DecisionsFramework.Utilities.Messaging;
using NorbeTix.UI;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.LocalServices;
using Welnotec.Core;

#endregion

namespace Welnotec.Host.LocalServices
{
    public sealed class AccountService : IAccountService
    {
        /// <summary>
        /// Subscription id from the notification bus, kept so a repeated InitializeService does not
        /// subscribe again while the bus still knows this subscription.
        /// </summary>
        private string listenerId;
        private Account account;
        /// <summary>
        /// Account ids, not names, added by CancelImpersonation; each id is added once and none are
        /// removed here.
        /// </summary>
        private List<string> recentImpersonations = new List<string>();

        #region Singleton Pattern

        //Singleton
        private AccountService()
        {
        }

        /// <summary>
        /// Lazy builds the single instance on the first read of Instance, and its default mode lets
        /// only one thread run the factory.
        /// </summary>
        private static readonly System.Lazy<AccountService> instance = new System.Lazy<AccountService>(() => new AccountService());

        public static AccountService Instance
        {
            get { return instance.Value; }
        }

        #endregion

        #region Initialization

        internal void InitializeService(UserPortalSetupInfo portalInfo)
        {
            // A second handler is only added when there is no id yet or the bus no longer has the
            // subscription.
            if (listenerId == null || !NotificationsHelper.Instance.SubscriptionExists(listenerId))
            {
                // OnActionCompleted is invoked on the UI thread, so the account field is replaced
                // there.
                listenerId = NotificationsHelper.Instance.SubscribeToNotificationBus<ActionMessage>("ActionsNotificationBus", OnActionCompleted, MessageThreadOption.InvokeOnUIThread);
            }
            Account = portalInfo.UserAccount;
            // CanImpersonate, CurrentImpersonatedUser, AvailableImpersonations,
            // RecentImpersonations and ImpersonateUser all read this list and fail while it is
            // still null.
            AccountImpersonations = portalInfo.AccountsCanImpersonate;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The setter is private; RestartPortal and OnActionCompleted replace the account through
        /// the field directly.
        /// </summary>
        public Account Account
        {
            get { return account; }
            private set { account = value; }
        }


        /// <summary>
        /// Indicates if a user has permissions to view folder content
        /// </summary>
        public bool CanViewFolder(string folderId)
        {
            if (folderId == null) return false;
            string userName = account == null ? null : account.AccountID;
            // Without an account or with an empty AccountID the answer is false without asking the
            // server.
            if (string.IsNullOrEmpty(userName)) return false;
            FolderPermission p = FolderPermission.None;
            try
            {
                // Any exception from the folder service leaves the permission at None, so a
                // failing call means no view rights.
                p = SilverServices.FolderService.GetAccountEffectivePermission(SilverServices.Context, folderId, userName);
            }
            catch
            {
                p = FolderPermission.None;
            }
            // Either flag is enough; for example a permission holding only InherieViewReference
            // returns true.
            return ((FolderPermission.ViewReference & p) == FolderPermission.ViewReference) || ((FolderPermission.InherieViewReference & p) == FolderPermission.InherieViewReference);
        }

        public void SetupSessionActionsType()
        {
            try
            {
                // Sends a one-element array whose single entry keeps its default value; any
                // exception is ignored.
                SilverServices.AccountService.SetSessionActionsType(SilverServices.Context, new EntityActionType[1]);
            }
            catch { }
        }

        /// <summary>
        /// Returns a list of users available
        /// </summary>
        EntityIdentifier[] AccountImpersonations { get; set; }

        public bool IsImpersonating
        {
            // Impersonation is detected only from the type of the current service context, which
            // ImpersonateAccount builds before the restart.
            get { return SilverServices.Context is ImpersonateUserContext; }
        }

        public bool CanImpersonate
        {
            get
            {
                // False while already impersonating, so impersonations are not stacked, and false
                // when no accounts are offered.
                return !IsImpersonating && AccountImpersonations.Length != 0;
            }
        }

        public string CurrentImpersonatedUser
        {
            get
            {
                string name = string.Empty;
                // Returns an empty string when not impersonating or when the impersonated id is
                // not among the offered accounts.
                ImpersonateUserContext im = SilverServices.Context as ImpersonateUserContext;
                if (im != null)
                {
                    EntityIdentifier account = AccountImpersonations.Where(i => i.Id == im.Identifier).FirstOrDefault();
                    if (account != null)
                        name = account.Name;
                }
                return name;
            }
        }

        /// <summary>
        /// Returns a sorted alphabetical list of all accounts available
        /// </summary>
        public string[] AvailableImpersonations
        {
            get
            {
                List<string> names = new List<string>();

                // Names come out sorted and repeated names collapse; for example accounts named B,
                // A, B give A, B.
                foreach (EntityIdentifier item in AccountImpersonations.OrderBy(item => item.Name))
                {
                    if (!names.Contains(item.Name))
                        names.Add(item.Name);
                }

                return names.ToArray();
            }
        }

        /// <summary>
        /// Returns a list of recently used accounts the user impersonated
        /// </summary>
        public string[] RecentImpersonations
        {
            get
            {
                List<string> names = new List<string>();
                // Keeps the order in which impersonations were cancelled, turns ids into names,
                // and skips ids no longer offered and names already listed.
                foreach (string id in recentImpersonations)
                {
                    EntityIdentifier account = AccountImpersonations.Where(item => item.Id == id).FirstOrDefault();
                    if (account != null && !names.Contains(account.Name))
                    {
                        names.Add(account.Name);
                    }
                }
                return names.ToArray();
            }
        }

        #endregion

        /// <summary>
        /// User function to trigger impersonation of a user by name
        /// </summary>
        internal void ImpersonateUser(string userName)
        {
            // Matching is by exact display name; when names repeat, the first match is used.
            EntityIdentifier account = AccountImpersonations.Where(i => i.Name == userName).FirstOrDefault();
            if (account == null)
                MessageDialog.Show(string.Format("You don't have permissions to impersonate as {0}", userName));
            else
            {
                if(userName != null)
                    ImpersonateAccount(account.Id);
            }
        }

        /// <summary>
        /// Triggers impersonation to a specified user identifier
        /// </summary>
        internal void ImpersonateAccount(string accountId)
        {
            // On the UI thread the method re-invokes itself on a new thread and returns, because
            // RestartPortal makes a synchronous service call.
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread<string>(ImpersonateAccount, accountId);
                return;
            }

            // The current context is kept as RealUserContext so CancelImpersonation can restore
            // the real user later.
            AbstractUserContext context = new ImpersonateUserContext()
            {
                Type = UserIdentifierType.Account,
                Identifier = accountId,
                RealUserContext = SilverServices.Context
            };

            RestartPortal(context);
        }

        /// <summary>
        /// Order matters: setup info is fetched with the new context, published on the application,
        /// the account is taken from it, cached folder and form data are cleared, and only then the
        /// portal restarts with that context.
        /// </summary>
        private void RestartPortal(AbstractUserContext context)
        {
            PortalSettingsServiceClient psc = new PortalSettingsServiceClient();
            UserPortalSetupInfo info = psc.GetPortalSetupInfo(context);
            Core.SilverApplication.Current.UserPortalSetupInfo = info;
            account = info.UserAccount;
            CachingService.Instance.ClearCaches();
            RestartManager.Restart(context);
        }

        internal void CancelImpersonation()
        {
            // Same hand-off to a background thread as ImpersonateAccount.
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread(CancelImpersonation);
                return;
            }
            ImpersonateUserContext im = SilverServices.Context as ImpersonateUserContext;
            // When the context is not an impersonation, nothing happens.
            if (im != null)
            {
                // The id is recorded before returning to the real user so RecentImpersonations can
                // offer it again.
                if (!recentImpersonations.Contains(im.Identifier))
                    recentImpersonations.Add(im.Identifier);
                RestartPortal(im.RealUserContext);
            }
        }

        void OnActionCompleted(ActionMessage message)
        {
            bool refreshAccount = false;
            // Refreshes only when at least one affected entity's class name equals the full type
            // name of Account.
            if (message.Entities.Any(e => e.EntityClassName == typeof(Account).FullName)) refreshAccount = true;
            if (refreshAccount)
            {
                // Only the account field is replaced; the impersonation list is left as loaded.
                account = FetchAccount();
            }
        }

        #region statics

        private static Account FetchAccount()
        {
            return Core.SilverApplication.Current.GetCurrentAccount();
        }

        #endregion
    }
}
