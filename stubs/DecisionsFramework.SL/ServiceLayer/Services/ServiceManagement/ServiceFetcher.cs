// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): contract of the service
// that hands the client its dynamic libraries, and its client.
using DecisionsFramework.SL;

namespace DecisionsFramework.ServiceLayer.Services.ServiceManagement
{
    public partial interface IServiceFetcher
    {
    }

    public partial class ServiceFetcherClient : ServiceClientBase<IServiceFetcher>, IServiceFetcher
    {
    }
}
