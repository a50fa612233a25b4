// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the registration of an Active
// Directory server, and the contract of the server's ActiveDirectoryServices (called operations only) with its
// client, which reaches the implementation registered with ServiceClientFactory.
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Utilities;

namespace DecisionsFramework.ServiceLayer.Services.Accounts.ActiveDirectory
{
    public class ActiveDirectoryServerRegistation
    {
    }

    public interface IActiveDirectoryServices
    {
        string[] SearchListForActiveDirectory(AbstractUserContext userContext, ActiveDirectoryServerRegistation target, string searchText, bool isOrgUnit);
        string[] GetLimitedListForActiveDirectory(AbstractUserContext userContext, ActiveDirectoryServerRegistation target, string parentNode, bool isOrgUnit, int limit);
    }

    public class ActiveDirectoryServicesClient : ServiceClientBase<IActiveDirectoryServices>
    {
        public string[] SearchListForActiveDirectory(AbstractUserContext userContext, ActiveDirectoryServerRegistation target, string searchText, bool isOrgUnit)
        {
            return Invoke("SearchListForActiveDirectory", s => s.SearchListForActiveDirectory(userContext, target, searchText, isOrgUnit));
        }

        public string[] GetLimitedListForActiveDirectory(AbstractUserContext userContext, ActiveDirectoryServerRegistation target, string parentNode, bool isOrgUnit, int limit)
        {
            return Invoke("GetLimitedListForActiveDirectory", s => s.GetLimitedListForActiveDirectory(userContext, target, parentNode, isOrgUnit, limit));
        }
    }
}
