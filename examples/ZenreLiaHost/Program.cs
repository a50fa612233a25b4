// Example host for part 002: does what the product's server does with the library. It turns the
// client access policy on, hosts a service through WCFServiceManager, asks the configuration service
// for the server configuration and regenerates the service clients. Host and ports come from App.config.
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.ServiceModel;
using DecisionsFramework;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Services.ServerManagement;
using DecisionsFramework.ServiceLayer.Services.ServiceManagement;
using DecisionsFramework.Utilities;
using ZenreLia;
using ZenreLia.ServicesClients;
using ZenreLia.Utilities;

namespace ZenreLiaHost
{
    /// <summary>
    /// The full name of this contract is the key that the WCFServiceManager lookups below use
    /// (GetServiceUrl, IsHosted, GetServiceBinding).
    /// </summary>
    [ServiceContract]
    public interface IGreetingService
    {
        [OperationContract]
        string Greet(string name);
    }

    /// <summary>
    /// A single object answers every call: the instance passed to RegisterService below.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class GreetingService : IGreetingService
    {
        public string Greet(string name)
        {
            // Only the empty string is rejected. A null name passes and gives "Hello, ". The
            // client below catches this failure as a FaultException<FrameworkFault>.
            if (name == "")
                throw new ArgumentException("name cannot be empty", "name");
            return "Hello, " + name;
        }
    }

    internal static class Program
    {
        private static int Main()
        {
            // int.Parse throws when a port setting is missing or not a number. The service port
            // serves both the WCF endpoint and the URL of the stored server.
            string host = ConfigurationManager.AppSettings["Host"];
            int policyPort = int.Parse(ConfigurationManager.AppSettings["PolicyPort"]);
            int servicePort = int.Parse(ConfigurationManager.AppSettings["ServicePort"]);

            // 1. client access policy
            ClientAccessPolicy.TurnOn(policyPort);
            // The policy is fetched over HTTP while the policy listener is on, and its content
            // type and body are printed; the listener is turned off straight after.
            using (WebClient web = new WebClient())
            {
                string policy = web.DownloadString("http://" + host + ":" + policyPort + "/clientaccesspolicy.xml");
                Console.WriteLine("policy ({0}):\n{1}", web.ResponseHeaders[HttpResponseHeader.ContentType], policy);
            }
            ClientAccessPolicy.TurnOff();

            // 2. service hosting with the custom behaviours
            Settings.GetSettings().UseCustomBehaviors = true;
            // These settings are made before the manager is fetched and the service registered, so
            // the hosting below runs with them.
            Settings.GetSettings().EnableCommunicationCompression = true;
            Settings.GetSettings().MinBytesToCompress = 64;
            Settings.GetSettings().HttpEndPointPort = servicePort;
            WCFServiceManager manager = WCFServiceManager.GetInstance();
            // This endpoint object is also passed to the ServiceInfo when the clients are
            // regenerated.
            BasicHTTPEndPointDefinition endpoint = new BasicHTTPEndPointDefinition { HostName = host, Port = servicePort, BasePath = "decisions" };
            string contract = typeof(IGreetingService).FullName;
            Console.WriteLine("metadata: " + manager.RegisterService("GreetingService", new GreetingService(), typeof(IGreetingService), new EndPointDefinition[] { endpoint }, true));
            // This URL is used three times: for the typed channel, for the raw SOAP post and for
            // the ServiceInfo in the last step.
            string url = manager.GetServiceUrl(contract, BindingType.BasicHTTP);
            Console.WriteLine("hosted: {0} at {1}, binding {2}", manager.IsHosted(contract), url, manager.GetServiceBinding(contract, BindingType.BasicHTTP).GetBinding().Name);

            // The client side uses a plain BasicHttpBinding, matching the BasicHTTP binding that
            // the URL was looked up for.
            ChannelFactory<IGreetingService> factory = new ChannelFactory<IGreetingService>(new BasicHttpBinding(), url);
            // The generated clients declare the framework fault the same way.
            ServiceTypeUtility.AddFrameworkFaultContracts(factory.Endpoint.Contract);
            IGreetingService client = factory.CreateChannel();
            Console.WriteLine("Greet(\"World\"): " + client.Greet("World"));
            // Only FrameworkFault faults are caught here; any other exception ends the program.
            try
            {
                client.Greet("");
            }
            catch (FaultException<FrameworkFault> fault)
            {
                Console.WriteLine("Greet(\"\"): FrameworkFault code {0}: {1}", fault.Detail.ErrorCode, fault.Detail.Message);
            }
            ((IClientChannel)client).Abort();

            // A call that carries an APIKey header gets the reply in the framework client's form.
            using (WebClient web = new WebClient())
            {
                web.Headers["Content-Type"] = "text/xml; charset=utf-8";
                web.Headers["SOAPAction"] = "\"http://tempuri.org/IGreetingService/Greet\"";
                // The APIKey header sits in the empty namespace, and its value is only an example.
                string request = "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Header><APIKey xmlns=\"\">example</APIKey></s:Header>"
                    + "<s:Body><Greet xmlns=\"http://tempuri.org/\"><name>API</name></Greet></s:Body></s:Envelope>";
                Console.WriteLine("reply with APIKey: " + web.UploadString(url, request));
            }
            // After all services are unregistered, IsHosted is asked again to show the contract's
            // state.
            manager.UnRegisterAll(false);
            Console.WriteLine("after UnRegisterAll: hosted = " + manager.IsHosted(contract));

            // 3. configuration service: its net.pipe host opens, but Mono's client has no duplex session
            // channel to call it, so the calls go to the service class directly.
            ServerConfigurationServiceHost.Open();
            // The server type is set before GetConfiguration, which reports the configuration the
            // service computes.
            Settings.GetSettings().ServerType = ServerType.Dedicated;
            Server server = new Server { ServerId = "s1", EntityName = "server-1", Url = "http://" + host + ":" + servicePort + "/" };
            Instance sales = new Instance { InstanceId = "i1", EntityName = "sales", UserEmails = new[] { "ann@example.com" } };
            // The instance is stored first, then a ServerInstance that links the server to it with
            // status Started. The queries below ask about this instance and its listed user.
            new ORM<Instance>().Store(sales);
            new ORM<ServerInstance>().Store(new ServerInstance { Server = server, Instance = sales, Status = InstanceStatus.Started });
            ServerConfigurationService configService = new ServerConfigurationService();
            ServerConfiguration config = configService.GetConfiguration();
            Console.WriteLine("configuration: server {0}, title {1}, multi-instance {2}, http port {3}, virtual directory {4}",
                config.ServerName, config.Title, config.IsMultiInstances, config.HttpEndpointPort, config.VirtualDirectory);
            Console.WriteLine("ann is instance user: {0}, running instances: {1}, sales hosted by: {2}",
                configService.CheckAccountIsInstanceUser(null, "ann@example.com"),
                string.Join(",", configService.GetRunningUserInstances(null, "ann@example.com")),
                configService.GetServerHostingInstance(null, "sales").EntityName);
            ServerConfigurationServiceHost.Close();

            // 4. service clients regenerated against the client framework of the SDK, laid out beside this program
            string sdk = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sdk");
            // ExecuteAssembly runs LayoutSdk.exe in this process with the sdk folder as its only
            // argument and returns when it ends. The framework paths set next point into the
            // folder it lays out.
            AppDomain.CurrentDomain.ExecuteAssembly(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LayoutSdk.exe"), new[] { sdk });
            Settings.GetSettings().DotNetFrameworkDll = Path.Combine(sdk, "Frontend", ".Net", "DecisionsFramework.Net.dll");
            Settings.GetSettings().SlFrameworkDll = Path.Combine(sdk, "Frontend", "Silverlight", "DecisionsFramework.SL.dll");
            Settings.GetSettings().SilverlightSDKAssembliesLocation = Path.Combine(sdk, "Frontend", "Silverlight", "Silverlight SDK");
            // The client DLL folder is created before generation, and the same folder is then
            // listed for the generated "ServicesClients.*.dll" files.
            Directory.CreateDirectory(Settings.GetSettings().ServiceClientDLLLocation);
            // The ServiceInfo repeats the name, types, endpoint and URL the service was hosted
            // with.
            ServiceClientHandling.UpdateServicesClients(new[] { new ServiceInfo("GreetingService", typeof(GreetingService).FullName, contract, endpoint, url) });
            foreach (string dll in Directory.GetFiles(Settings.GetSettings().ServiceClientDLLLocation, "ServicesClients.*.dll"))
                Console.WriteLine("{0}: {1} bytes, written {2:HH:mm:ss}", dll, new FileInfo(dll).Length, File.GetLastWriteTime(dll));
            return 0;
        }
    }
}
