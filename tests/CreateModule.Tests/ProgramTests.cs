using System.IO;
using Xunit;

namespace CreateModule.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void NoArgumentsPrintsUsageAndExitsZero()
        {
            var (exitCode, output) = CreateModuleRun.Run();

            Assert.Equal(0, exitCode);
            Assert.Contains("Usage:", output);
            Assert.Contains("CreateModule.exe -buildnetclients <moduleName> -output <outputDirectory> -services <source>", output);
        }

        [Fact]
        public void BuildNetClientsWithoutServicesPrintsErrorAndUsageAndExitsOne()
        {
            // An SDK folder holding the two .NET client dlls and an existing output folder pass the
            // earlier checks, so the missing -services is what fails.
            string root = Path.Combine(Path.GetTempPath(), "cm_tests_" + System.Guid.NewGuid().ToString("N"));
            string netDir = Directory.CreateDirectory(Path.Combine(root, "sdk", "Frontend", ".Net")).FullName;
            File.WriteAllBytes(Path.Combine(netDir, "DecisionsFramework.Net.dll"), new byte[0]);
            File.WriteAllBytes(Path.Combine(netDir, "CoreServicesClients.Net.dll"), new byte[0]);
            string outDir = Directory.CreateDirectory(Path.Combine(root, "out")).FullName;
            try
            {
                var (exitCode, output) = CreateModuleRun.Run("-buildnetclients", "Acme", "-output", outDir, "-sdk", Path.Combine(root, "sdk"));

                Assert.Equal(1, exitCode);
                Assert.Contains("At least one service dll must be specified", output);
                Assert.Contains("Usage:", output);
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }
    }
}
