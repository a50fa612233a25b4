// Stand-in for the OAuth module's client types (namespace Decisions.OAuth): a stored OAuth token and the contract
// of the server's token service (called operations only) with its client, which reaches the implementation
// registered with ServiceClientFactory.
using DecisionsFramework.SL;

namespace Decisions.OAuth
{
    public class OAuthToken
    {
        public string TokenId { get; set; }
        public string EntityName { get; set; }
    }

    public partial interface IOAuthTokenService
    {
        OAuthToken[] GetAllTokens();
    }

    public partial class OAuthTokenServiceClient : ServiceClientBase<IOAuthTokenService>
    {
        public OAuthToken[] GetAllTokens()
        {
            return Invoke("GetAllTokens", s => s.GetAllTokens());
        }
    }
}
