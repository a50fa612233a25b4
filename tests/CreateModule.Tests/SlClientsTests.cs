/*
 * Checks the tool's Silverlight client builds for the project name Acme against the test services
 * assembly. -buildslclients must write an asynchronous WCF client with BeginGreet and EndGreet,
 * plus a synchronous Greet that takes the string argument. -buildclients must write both the .Net
 * and the SL client dlls. An SDK tree holding only two empty framework dlls in
 * Frontend/Silverlight must fail with a message naming the missing Silverlight SDK.
 */
using System.IO;
using System.Reflection;
using Xunit;

namespace CreateModule.Tests
{
    [Collection("sdk")]
    public class SlClientsTests
    {
        private readonly SdkFixture sdk;

        public SlClientsTests(SdkFixture sdk)
        {
            this.sdk = sdk;
        }

        [Fact]
        public void BuildSlClientsWritesAsyncClientWithAddedSyncMethod()
        {
            string outDir = sdk.NewDir();
            var (exitCode, output) = CreateModuleRun.Run("-buildslclients", "Acme", "-output", outDir, "-services", sdk.ServicesDll, "-sdk", sdk.SdkDir);
            Assert.True(exitCode == 0, output);

            // Passing true makes GetType throw rather than return null, so a missing WCF client
            // type fails here with its own message.
            var wcfClient = Assembly.LoadFrom(Path.Combine(outDir, "Acme.ServicesClients.SL.dll")).GetType("Acme.Services.GreetingServiceWCFClient", true);
            Assert.NotNull(wcfClient.GetMethod("BeginGreet"));
            Assert.NotNull(wcfClient.GetMethod("EndGreet"));
            Assert.Equal(typeof(string), wcfClient.GetMethod("Greet").GetParameters()[0].ParameterType);
        }

        [Fact]
        public void BuildClientsWritesNetAndSlClients()
        {
            string outDir = sdk.NewDir();
            var (exitCode, output) = CreateModuleRun.Run("-buildclients", "Acme", "-output", outDir, "-services", sdk.ServicesDll, "-sdk", sdk.SdkDir);

            Assert.True(exitCode == 0, output);
            Assert.True(File.Exists(Path.Combine(outDir, "Acme.ServicesClients.Net.dll")));
            Assert.True(File.Exists(Path.Combine(outDir, "Acme.ServicesClients.SL.dll")));
        }

        [Fact]
        public void SdkWithoutSilverlightSdkDirectoryNamesIt()
        {
            string root = sdk.NewDir();
            // Builds a bare SDK tree inside the test's own directory, not the fixture's, so that
            // tree holds only this folder and the two empty dlls.
            string slDir = Directory.CreateDirectory(Path.Combine(root, "sdk", "Frontend", "Silverlight")).FullName;
            File.WriteAllBytes(Path.Combine(slDir, "DecisionsFramework.SL.dll"), new byte[0]);
            File.WriteAllBytes(Path.Combine(slDir, "CoreServicesClients.SL.dll"), new byte[0]);

            var (exitCode, output) = CreateModuleRun.Run("-buildslclients", "Acme", "-output", root, "-services", sdk.ServicesDll, "-sdk", Path.Combine(root, "sdk"));

            Assert.Equal(1, exitCode);
            Assert.Contains("Silverlight SDK was not found", output);
        }
    }
}
