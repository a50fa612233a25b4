// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the contract of the server's
// GroupService (the operations the client parts call: all groups, and a group's accounts up to a count) and
// its client, which reaches the implementation registered with ServiceClientFactory.
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.SL;

namespace DecisionsFramework.ServiceLayer.Services.Accounts
{
    public interface IGroupService
    {
        Group[] GetAll(AbstractUserContext userContext);
        Account[] GetLimitedAccountsForGroup(AbstractUserContext userContext, string groupId, string nameFilter, int maxCount);
    }

    public class GroupServiceClient : ServiceClientBase<IGroupService>
    {
        public Group[] GetAll(AbstractUserContext userContext)
        {
            return Invoke("GetAll", s => s.GetAll(userContext));
        }

        /// <summary>The group's accounts whose names contain nameFilter (all for ""), at most maxCount of them.</summary>
        public Account[] GetLimitedAccountsForGroup(AbstractUserContext userContext, string groupId, string nameFilter, int maxCount)
        {
            return Invoke("GetLimitedAccountsForGroup", s => s.GetLimitedAccountsForGroup(userContext, groupId, nameFilter, maxCount));
        }
    }
}
