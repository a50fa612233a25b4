/*
 * Service clients are regenerated into a temporary layout and checked for, and a client code file
 * name is built and parsed back. The first test points the shared settings at a fresh SDK layout
 * and output folders, then expects both a .Net and an SL client DLL. The second expects the test
 * assembly's file name and the full type name back.
 */
using System;
using System.IO;
using DecisionsFramework.ServiceLayer;
using Xunit;
using ZenreLia.ServicesClients;
using ZenreLia.ServicesClients.Utilities;

namespace ZenreLia.Tests
{
    public class ServiceClientRegenerationTests
    {
        [Fact]
        public void MissingClientsAreRegeneratedIntoTheClientDllLocation()
        {
            // A new GUID under the temp path keeps each run apart; the finally block deletes the
            // whole tree.
            string root = Path.Combine(Path.GetTempPath(), "ZenreLia.Tests." + Guid.NewGuid().ToString("N"));
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            Settings settings = Settings.GetSettings();
            settings.ServiceClientDLLLocation = Directory.CreateDirectory(Path.Combine(root, "clients")).FullName;
            string sdk = Path.Combine(root, "sdk");
            // LayoutSdk.exe from the test's base directory fills the sdk folder, and the framework
            // paths set next point inside it, so it runs first.
            AppDomain.CurrentDomain.ExecuteAssembly(Path.Combine(dir, "LayoutSdk.exe"), new[] { sdk });
            settings.DotNetFrameworkDll = Path.Combine(sdk, "Frontend", ".Net", "DecisionsFramework.Net.dll");
            settings.SlFrameworkDll = Path.Combine(sdk, "Frontend", "Silverlight", "DecisionsFramework.SL.dll");
            settings.SilverlightSDKAssembliesLocation = Path.Combine(sdk, "Frontend", "Silverlight", "Silverlight SDK");
            Settings.InstanceSettings.ServiceClientCode = Path.Combine(root, "code");
            Settings.InstanceSettings.ServiceClientCodeSL = Path.Combine(root, "codeSL");
            try
            {
                ServiceClientHandling.UpdateServicesClients(new[] { new ServiceInfo("EchoService", typeof(EchoService).FullName, typeof(IEchoService).FullName, null, null) });

                Assert.True(File.Exists(Path.Combine(settings.ServiceClientDLLLocation, "ServicesClients.Net.dll")));
                Assert.True(File.Exists(Path.Combine(settings.ServiceClientDLLLocation, "ServicesClients.SL.dll")));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void CodeFileNameWithAnUnderscoreParsesBackToItsDllAndType()
        {
            string dll, type;
            // The type name holds an underscore, and the parse must still return it whole.
            ServiceClientHelper.ParseCodeFile(ServiceClientHelper.MakeCodeFile(typeof(EchoService).Assembly, "Echo.My_Type"), out dll, out type);
            Assert.Equal("ZenreLia.Tests.dll", dll);
            Assert.Equal("Echo.My_Type", type);
        }
    }
}
