// Stand-in for the outside framework's .NET client factory (DecisionsFramework.ServiceClientFactory in
// DecisionsFramework.Net): the binding and the server address that generated service clients use when the
// caller sets none. A client calls BaseUrl + its service name.
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace DecisionsFramework
{
    public static class ServiceClientFactory
    {
        /// <summary>Binding of every client that has none of its own; BasicHttp, as the server hosts its services.</summary>
        public static Binding Binding { get; set; } = new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue };

        /// <summary>Address of the server's services, ending with "/"; set by the client application.</summary>
        public static string BaseUrl { get; set; }
    }
}
