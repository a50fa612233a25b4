/*
 * Runs the CreateModule tool's -buildruntimeassemblyclients command and checks three outcomes. A
 * successful build writes a .Net and a Silverlight client assembly, and each holds the greeting
 * service's client type. A missing input assembly fails with exit code 1 and names the assembly. A
 * referenced module directory without client assemblies also fails with exit code 1 and names the
 * module. Each test writes into its own fresh directory from the shared SDK fixture.
 */
using System.IO;
using System.Reflection;
using Xunit;

namespace CreateModule.Tests
{
    [Collection("sdk")]
    public class RuntimeAssemblyClientsTests
    {
        private readonly SdkFixture sdk;

        public RuntimeAssemblyClientsTests(SdkFixture sdk)
        {
            this.sdk = sdk;
        }

        [Fact]
        public void BuildRuntimeAssemblyClientsWritesNetAndSlClients()
        {
            string outDir = sdk.NewDir();
            var (exitCode, output) = CreateModuleRun.Run("-buildruntimeassemblyclients", sdk.ServicesDll, "-output", outDir, "-sdk", sdk.SdkDir);
            Assert.True(exitCode == 0, output);

            foreach (string dll in new[] { "RuntimeCompiledAssemblyServicesClients.Net.dll", "RuntimeCompiledAssemblyServicesClients.SL.dll" })
                Assert.NotNull(Assembly.LoadFrom(Path.Combine(outDir, dll)).GetType("Acme.Services.GreetingServiceClient"));
        }

        [Fact]
        public void MissingAssemblyIsNamed()
        {
            string outDir = sdk.NewDir();
            string missing = Path.Combine(outDir, "Flows.dll");
            var (exitCode, output) = CreateModuleRun.Run("-buildruntimeassemblyclients", missing, "-output", outDir, "-sdk", sdk.SdkDir);

            Assert.Equal(1, exitCode);
            Assert.Contains("Assembly '" + missing + "' was not found", output);
        }

        [Fact]
        public void ReferencedModuleWithoutClientsFails()
        {
            string outDir = sdk.NewDir();
            // An empty Dep folder is passed as a referenced module; it has no client assemblies,
            // so the build must fail and name the module by its folder name.
            string moduleDir = Directory.CreateDirectory(Path.Combine(outDir, "Dep")).FullName;
            var (exitCode, output) = CreateModuleRun.Run("-buildruntimeassemblyclients", sdk.ServicesDll, "-output", outDir, "-sdk", sdk.SdkDir, "-refmodules", moduleDir);

            Assert.Equal(1, exitCode);
            Assert.Contains("module 'Dep' does not contains all it's services clients assemblies", output);
        }
    }
}
