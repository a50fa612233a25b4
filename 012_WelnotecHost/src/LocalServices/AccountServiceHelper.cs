/*
 * Static shortcuts that read the current account's id, home folder id and default folder id
 * through LocalServicesHelper.AccountService. Each property returns null instead of throwing when
 * the service or its account is missing.
 */
#region

using NorbeTix.UI.LocalServices;

#endregion

namespace Welnotec.Host.LocalServices
{
    internal static class AccountServiceHelper
    {
        internal static string AccountId
        {
            get
            {
                // Callers get null both before an account service exists and before it has an
                // account, so they must handle null either way.
                if (LocalServicesHelper.AccountService == null) return null;
                if (LocalServicesHelper.AccountService.Account == null) return null;
                return LocalServicesHelper.AccountService.Account.AccountID;
            }
        }

        internal static string HomeFolderId
        {
            get
            {
                if (LocalServicesHelper.AccountService == null) return null;
                if (LocalServicesHelper.AccountService.Account == null) return null;
                return LocalServicesHelper.AccountService.Account.HomeFolderID;
            }
        }

        internal static string DefaultFolderId
        {
            get
            {
                if (LocalServicesHelper.AccountService == null) return null;
                if (LocalServicesHelper.AccountService.Account == null) return null;
                return LocalServicesHelper.AccountService.Account.DefaultFolderId;
            }
        }
    }
}
