using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace CreateModule.Tests
{
    /// <summary>
    /// Lays out the stand-in SDK once for the tests, as a user does: mono LayoutSdk.exe &lt;sdkDir&gt;. While it lives,
    /// assemblies that generated client dlls reference resolve from the SDK's .Net and Silverlight folders.
    /// </summary>
    public class SdkFixture : IDisposable
    {
        private readonly string root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "cm_tests_" + Guid.NewGuid().ToString("N"))).FullName;

        public string SdkDir { get; }
        public string ServicesDll => Path.Combine(CreateModuleRun.BinDir, "Acme.Services.dll");
        public string SilverlightDll => Path.Combine(CreateModuleRun.BinDir, "Acme.SL.dll");

        public SdkFixture()
        {
            SdkDir = Path.Combine(root, "sdk");
            var (exitCode, output) = CreateModuleRun.RunExe("LayoutSdk.exe", SdkDir);
            if (exitCode != 0)
                throw new Exception("LayoutSdk failed: " + output);
            AppDomain.CurrentDomain.AssemblyResolve += Resolve;
        }

        /// <summary>A new empty directory, deleted with the fixture.</summary>
        public string NewDir()
        {
            return Directory.CreateDirectory(Path.Combine(root, Guid.NewGuid().ToString("N"))).FullName;
        }

        private Assembly Resolve(object sender, ResolveEventArgs args)
        {
            foreach (string dir in new[] { Path.Combine(SdkDir, "Frontend", ".Net"), Path.Combine(SdkDir, "Frontend", "Silverlight") })
            {
                string path = Path.Combine(dir, new AssemblyName(args.Name).Name + ".dll");
                if (File.Exists(path))
                    return Assembly.LoadFrom(path);
            }
            return null;
        }

        public void Dispose()
        {
            AppDomain.CurrentDomain.AssemblyResolve -= Resolve;
            Directory.Delete(root, true);
        }
    }

    [CollectionDefinition("sdk")]
    public class SdkCollection : ICollectionFixture<SdkFixture>
    {
    }
}
