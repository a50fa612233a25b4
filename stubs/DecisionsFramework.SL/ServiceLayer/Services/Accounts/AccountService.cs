// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): contract of the server's
// AccountService (the operations the client calls) and its client, which reaches the implementation registered
// with ServiceClientFactory (no server here).
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Utilities;
using System;

namespace DecisionsFramework.ServiceLayer.Services.Accounts
{
    public partial interface IAccountServiceContract
    {
        void CheckUserContext(AbstractUserContext userContext);
        Account GetCurrentAccount(AbstractUserContext userContext);
        AccountSearchReturn SearchAccounts(AbstractUserContext userContext, string searchText, string folderId, string groupId, int maxCount);
        AccountSearchReturn SearchAccountsInFolderAndSubFolders(AbstractUserContext userContext, string searchText, string folderId, string groupId, int maxCount);
    }

    public partial class AccountServiceClient : ServiceClientBase<IAccountServiceContract>
    {
        public void CheckUserContext(AbstractUserContext userContext)
        {
            Invoke("CheckUserContext", s => s.CheckUserContext(userContext));
        }

        public Account GetCurrentAccount(AbstractUserContext userContext)
        {
            return Invoke("GetCurrentAccount", s => s.GetCurrentAccount(userContext));
        }

        public AccountSearchReturn SearchAccounts(AbstractUserContext userContext, string searchText, string folderId, string groupId, int maxCount)
        {
            return Invoke("SearchAccounts", s => s.SearchAccounts(userContext, searchText, folderId, groupId, maxCount));
        }

        public AccountSearchReturn SearchAccountsInFolderAndSubFolders(AbstractUserContext userContext, string searchText, string folderId, string groupId, int maxCount)
        {
            return Invoke("SearchAccountsInFolderAndSubFolders", s => s.SearchAccountsInFolderAndSubFolders(userContext, searchText, folderId, groupId, maxCount));
        }
    }
}
