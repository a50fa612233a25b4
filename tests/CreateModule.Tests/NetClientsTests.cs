using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Acme.Services;
using DecisionsFramework.ServiceLayer.Services.ServiceManagement;
using Xunit;
using ZenreLia.Utilities;

namespace CreateModule.Tests
{
    [Collection("sdk")]
    public class NetClientsTests
    {
        private readonly SdkFixture sdk;

        public NetClientsTests(SdkFixture sdk)
        {
            this.sdk = sdk;
        }

        [Fact]
        public void BuildNetClientsWritesClientsThatCallTheHostedService()
        {
            string outDir = sdk.NewDir();
            var (exitCode, output) = CreateModuleRun.Run("-buildnetclients", "Acme", "-output", outDir, "-services", sdk.ServicesDll, "-sdk", sdk.SdkDir);
            Assert.True(exitCode == 0, output);

            int port = FreePort();
            try
            {
                Assembly clients = Assembly.LoadFrom(Path.Combine(outDir, "Acme.ServicesClients.Net.dll"));
                Assert.NotNull(clients.GetType("Acme.Services.Greeting"));
                Type clientType = clients.GetType("Acme.Services.GreetingServiceClient", true);

                WCFServiceManager.GetInstance().RegisterService("GreetingService", new GreetingService(), typeof(IGreetingService),
                    new EndPointDefinition[] { new BasicHTTPEndPointDefinition { HostName = "127.0.0.1", Port = port } }, false);
                Type factory = Type.GetType("DecisionsFramework.ServiceClientFactory, DecisionsFramework.Net", true);
                factory.GetProperty("BaseUrl").SetValue(null, "http://127.0.0.1:" + port + "/");

                object client = Activator.CreateInstance(clientType);
                object greeting = clientType.GetMethod("Greet").Invoke(client, new object[] { "World" });

                Assert.Equal("Hello World", greeting.GetType().GetProperty("Text").GetValue(greeting));
            }
            finally
            {
                WCFServiceManager.GetInstance().UnRegisterService(typeof(IGreetingService).FullName);
            }
        }

        [Fact]
        public void ServicesWildcardMatchingNothingFails()
        {
            string outDir = sdk.NewDir();
            var (exitCode, output) = CreateModuleRun.Run("-buildnetclients", "Acme", "-output", outDir, "-services", Path.Combine(outDir, "Nothing*.dll"), "-sdk", sdk.SdkDir);

            Assert.Equal(1, exitCode);
            Assert.Contains("no services assembly was found", output);
        }

        [Fact]
        public void SdkWithoutNetFrameworkNamesTheMissingFile()
        {
            string root = sdk.NewDir();
            var (exitCode, output) = CreateModuleRun.Run("-buildnetclients", "Acme", "-output", root, "-services", sdk.ServicesDll, "-sdk", Path.Combine(root, "sdk"));

            Assert.Equal(1, exitCode);
            Assert.Contains("DecisionsFramework.Net.dll was not found", output);
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
