/*
 * Tests hosting WCF services through WCFServiceManager and serving the client access policy. They
 * cover a SOAP call over basic HTTP, a JSON call over a web HTTP binding, and the registration and
 * unregistration rules. EchoService is the hosted contract. The manager and the settings are one
 * per process, so each test unregisters its contract in a finally block, leaving the contract free
 * for the next test.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using DecisionsFramework;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Services.ServiceManagement;
using DecisionsFramework.Utilities;
using Xunit;
using ZenreLia.Utilities;

// The framework settings and the service manager are one per process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZenreLia.Tests
{
    /// <summary>
    /// Two operations: a string round trip and the length of a byte array.
    /// </summary>
    [ServiceContract]
    public interface IEchoService
    {
        [OperationContract]
        string Echo(string text);

        [OperationContract]
        int Length(byte[] data);
    }

    /// <summary>
    /// With a single instance context, the one object passed to RegisterService answers every call.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class EchoService : IEchoService
    {
        public string Echo(string text)
        {
            // Empty text throws, and the hosting test expects this to reach the client as a
            // framework fault with error code 2; null passes through and comes back as null.
            if (text == "")
                throw new ArgumentException("text cannot be empty", "text");
            return text;
        }

        public int Length(byte[] data)
        {
            return data.Length;
        }
    }

    public class ServiceHostingTests
    {
        /// <summary>
        /// Binding to port 0 lets the operating system choose an unused port, which is read and
        /// released before returning, so another process could still take it before the test binds
        /// it.
        /// </summary>
        internal static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// One basic HTTP endpoint on the loopback address, with a newly chosen port on each call.
        /// </summary>
        private static EndPointDefinition[] Endpoints()
        {
            return new EndPointDefinition[] { new BasicHTTPEndPointDefinition { HostName = "127.0.0.1", Port = FreePort() } };
        }

        [Fact]
        public void PolicyIsServedAsXml()
        {
            int port = FreePort();
            // The policy listener is turned off in finally, so a failed assertion does not leave
            // the port served for later tests.
            ClientAccessPolicy.TurnOn(port);
            try
            {
                using (WebClient web = new WebClient())
                {
                    string policy = web.DownloadString("http://127.0.0.1:" + port + "/clientaccesspolicy.xml");
                    // The content type must be exactly application/xml.
                    Assert.Equal("application/xml", web.ResponseHeaders[HttpResponseHeader.ContentType]);
                    Assert.Contains("<access-policy>", policy);
                }
            }
            finally
            {
                ClientAccessPolicy.TurnOff();
            }
        }

        [Fact]
        public void HostedCallAnswersAndMapsArgumentExceptionToFaultCode2()
        {
            // Set before RegisterService, so the custom behaviors are in place when the service
            // host is built.
            Settings.GetSettings().UseCustomBehaviors = true;
            WCFServiceManager manager = WCFServiceManager.GetInstance();
            string contract = typeof(IEchoService).FullName;
            // The returned WSDL address ends with the service name given here.
            string wsdl = manager.RegisterService("EchoService", new EchoService(), typeof(IEchoService), Endpoints(), true);
            try
            {
                Assert.EndsWith("/EchoService?wsdl", wsdl);
                // The client uses the URL the manager reports for this contract and binding type,
                // not one built by the test.
                var factory = new ChannelFactory<IEchoService>(new BasicHttpBinding(), manager.GetServiceUrl(contract, BindingType.BasicHTTP));
                // Adds the framework fault contracts to the client's contract, so the server fault
                // arrives typed as FaultException of FrameworkFault.
                ServiceTypeUtility.AddFrameworkFaultContracts(factory.Endpoint.Contract);
                IEchoService client = factory.CreateChannel();
                Assert.Equal("hello", client.Echo("hello"));
                var fault = Assert.Throws<FaultException<FrameworkFault>>(() => client.Echo(""));
                Assert.Equal(2, fault.Detail.ErrorCode);
                Assert.Equal(3, client.Length(new byte[] { 1, 2, 3 }));
                // Abort tears the factory down without a graceful close handshake.
                factory.Abort();
            }
            finally
            {
                // Services are unregistered by the contract's full type name, not by the name
                // given at registration.
                manager.UnRegisterService(contract);
            }
        }

        [Fact]
        public void JsonRestCallReachesTheService()
        {
            WCFServiceManager manager = WCFServiceManager.GetInstance();
            int port = FreePort();
            // A web HTTP endpoint on its own free port; the last argument is false here, unlike
            // the SOAP tests.
            manager.RegisterService("EchoService", new EchoService(), typeof(IEchoService), new EndPointDefinition[] { new WebHTTPBindingEndPointDefinition { HostName = "127.0.0.1", Port = port } }, false);
            try
            {
                using (WebClient web = new WebClient())
                {
                    web.Headers[HttpRequestHeader.ContentType] = "application/json";
                    // The request body names the parameter, and the reply wraps the return value
                    // in EchoResult.
                    Assert.Equal("{\"EchoResult\":\"hello\"}", web.UploadString("http://127.0.0.1:" + port + "/EchoService/Echo", "{\"text\":\"hello\"}"));
                    // A date inside ordinary text is the user's text, not a date value.
                    web.Headers[HttpRequestHeader.ContentType] = "application/json";
                    Assert.Equal("{\"EchoResult\":\"due 2024-01-15 noon\"}", web.UploadString("http://127.0.0.1:" + port + "/EchoService/Echo", "{\"text\":\"due 2024-01-15 noon\"}"));
                }
            }
            finally
            {
                manager.UnRegisterService(typeof(IEchoService).FullName);
            }
        }

        [Fact]
        public void SecondRegistrationOfAContractIsNullAndUnknownContractCannotBeUnregistered()
        {
            WCFServiceManager manager = WCFServiceManager.GetInstance();
            string contract = typeof(IEchoService).FullName;
            // The first registration of the contract returns its address.
            Assert.NotNull(manager.RegisterService("EchoService", new EchoService(), typeof(IEchoService), Endpoints(), true));
            try
            {
                // A second registration of the same contract under another service name returns
                // null, so one contract is hosted only once.
                Assert.Null(manager.RegisterService("EchoService2", new EchoService(), typeof(IEchoService), Endpoints(), true));
            }
            finally
            {
                manager.UnRegisterService(contract);
            }
            Assert.False(manager.IsHosted(contract));
            // Assert.Throws checks the exact type, so unregistering an unhosted contract must
            // throw a plain Exception.
            Assert.Throws<Exception>(() => manager.UnRegisterService(contract));
        }
    }
}
