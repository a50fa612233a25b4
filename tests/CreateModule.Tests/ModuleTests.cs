using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace CreateModule.Tests
{
    [Collection("sdk")]
    public class ModuleTests
    {
        private readonly SdkFixture sdk;

        public ModuleTests(SdkFixture sdk)
        {
            this.sdk = sdk;
        }

        [Fact]
        public void BuildModuleZipsResourcesClientsModuleXmlAndComponents()
        {
            string dir = sdk.NewDir();
            File.WriteAllText(Path.Combine(dir, "install.ps1"), "Write-Host installed");
            File.WriteAllText(Path.Combine(dir, "a.sql"), "select 1;");
            File.WriteAllText(Path.Combine(dir, "x.xml"), "<x/>");

            var (exitCode, output) = CreateModuleRun.Run("-buildmodule", "Acme", "-output", dir, "-version", "1.2", "-services", sdk.ServicesDll,
                "-sllibs", sdk.SilverlightDll, "-scripts", Path.Combine(dir, "install.ps1"), "-mssql", Path.Combine(dir, "a.sql"),
                "-objects", Path.Combine(dir, "x.xml"), "-sdk", sdk.SdkDir);
            Assert.True(exitCode == 0, output);

            using (ZipArchive zip = ZipFile.OpenRead(Path.Combine(dir, "Acme.zip")))
            {
                var entries = zip.Entries.Select(e => e.FullName).ToArray();
                foreach (string entry in new[] { "ServicesDlls/Acme.Services.dll", "SilverlightDlls/Acme.SL.dll", "InstallScripts/install.ps1",
                    "SQL/MSSQL/a.sql", "ImportedObjects/x.xml", "ServiceClientDlls/Acme.ServicesClients.Net.dll", "ServiceClientDlls/Acme.ServicesClients.SL.dll" })
                    Assert.Contains(entry, entries);
                Assert.Equal("Acme.Services.Greeting", Read(zip, "ServiceClientDlls/Module.DataTypes").Trim());

                XElement module = XElement.Parse(Read(zip, "Module.xml"));
                Assert.Equal("1.2", (string)module.Element("Version"));
                Assert.Equal(Environment.MachineName, (string)module.Element("CompiledOnServer"));
                Assert.True(DateTime.Now - (DateTime)module.Element("CompiledOnDate") < TimeSpan.FromMinutes(10));

                var components = XElement.Parse(Read(zip, "SilverlightDlls/Components.xml")).Elements("SilverComponent")
                    .ToDictionary(c => (string)c.Element("Type"));
                Assert.Equal(2, components.Count);
                Assert.Equal("Greeting Box", (string)components["FormComponent"].Element("Name"));
                Assert.Equal("Acme", (string)components["FormComponent"].Element("Category"));
                Assert.StartsWith("Acme.SL.GreetingBox, Acme.SL", (string)components["FormComponent"].Element("ClassName"));
                Assert.Equal("Greeting Part", (string)components["SilverPart"].Element("Name"));
                Assert.Equal("Acme", (string)components["SilverPart"].Element("Category"));
                Assert.StartsWith("Acme.SL.GreetingPart, Acme.SL", (string)components["SilverPart"].Element("ClassName"));
            }
        }

        [Fact]
        public void BuildFilePathsAreRelativeToItAndTakeCommandLineVariables()
        {
            string dir = sdk.NewDir();
            Directory.CreateDirectory(Path.Combine(dir, "sql"));
            File.WriteAllText(Path.Combine(dir, "sql", "acme.sql"), "select 1;");
            File.WriteAllText(Path.Combine(dir, "build.xml"),
                "<CreateModuleInfo><Resources><MsSqlScript><string>sql/$(db).sql</string></MsSqlScript></Resources></CreateModuleInfo>");

            var (exitCode, output) = CreateModuleRun.Run("-buildmodule", "Acme", "-output", dir, "-buildfile", Path.Combine(dir, "build.xml"), "-db", "acme");

            Assert.True(exitCode == 0, output);
            using (ZipArchive zip = ZipFile.OpenRead(Path.Combine(dir, "Acme.zip")))
                Assert.Contains("SQL/MSSQL/acme.sql", zip.Entries.Select(e => e.FullName));
        }

        [Fact]
        public void ZipDependencyIsNamedInDependsOn()
        {
            string dir = sdk.NewDir();
            File.WriteAllText(Path.Combine(dir, "install.ps1"), "Write-Host installed");
            using (ZipArchive dep = ZipFile.Open(Path.Combine(dir, "Dep.zip"), ZipArchiveMode.Create))
                dep.CreateEntry("Module.xml");

            var (exitCode, output) = CreateModuleRun.Run("-buildmodule", "Acme", "-output", dir, "-scripts", Path.Combine(dir, "install.ps1"), "-refmodules", Path.Combine(dir, "Dep.zip"));

            Assert.True(exitCode == 0, output);
            using (ZipArchive zip = ZipFile.OpenRead(Path.Combine(dir, "Acme.zip")))
                Assert.Equal(new[] { "Dep" }, XElement.Parse(Read(zip, "Module.xml")).Element("DependsOn").Elements("string").Select(e => e.Value));
        }

        [Fact]
        public void FailIfWarningFailsOnWildcardMatchingNothing()
        {
            string dir = sdk.NewDir();
            var (exitCode, output) = CreateModuleRun.Run("-buildmodule", "Acme", "-output", dir, "-scripts", Path.Combine(dir, "*.ps1"), "-failifwarning");

            Assert.Equal(1, exitCode);
            Assert.Contains("Warnings where found", output);
        }

        private static string Read(ZipArchive zip, string entry)
        {
            using (var reader = new StreamReader(zip.GetEntry(entry).Open()))
                return reader.ReadToEnd();
        }
    }
}
