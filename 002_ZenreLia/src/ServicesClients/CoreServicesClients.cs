/*
 * Builds one client assembly for the core services. It first checks that the frontend framework
 * dll exists. It then has CoreServicesClientsCodeGenerator write C# source into a fresh temporary
 * directory and compiles that directory into OutputDir, with a reference list chosen by Platform.
 * BuildCoreServicesClients reads FrontendFrameworkDll, Platform, SilverlightLibsDirectory,
 * MaxDegreeOfParallelism, References and IncludeDebugInfo when it runs, so they must be set before
 * the call. The temporary source directory is removed whether generation and compilation succeed
 * or fail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.CodeDom;
using System.Xml.Schema;
using System.Reflection;
using DecisionsFramework;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.Utilities;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.Utilities.AssemblyParser;
using DecisionsFramework.ServiceLayer.Services.ServiceManagement;
using System.ServiceModel.Description;
using ZenreLia.ServicesClients.Generators;


namespace ZenreLia.ServicesClients
{
    public class CoreServicesClients
    {
        private readonly Log log = new Log(typeof(CoreServicesClients));


        /// <param name="outputDir">directory to output the dll</param>
        public CoreServicesClients(string outputDir)
        {
            // Null and empty paths are rejected here because the path is later combined with a
            // fixed dll file name in CompileNet or CompileForSL.
            if (string.IsNullOrEmpty(outputDir))
                throw new ArgumentException("outputDir cannot be null nor empty", "outputDir");

            this.OutputDir = outputDir;
            // Platform defaults to DotNet, so a caller that never sets it gets
            // CoreServicesClients.Net.dll.
            this.Platform = TargetFramework.DotNet;
        }


        public string OutputDir { get; private set; }
        public bool IncludeDebugInfo { get; set; }

        public TargetFramework Platform { get; set; }
        /// <summary>
        /// Needed only when Platform is Silverlight; it is the folder holding the Silverlight
        /// copies of the files listed in SilverLightReferences.
        /// </summary>
        public string SilverlightLibsDirectory { get; set; }

        /// <summary>
        /// Must name an existing file; it is parsed for known types during generation and is also
        /// always the first compile reference.
        /// </summary>
        public string FrontendFrameworkDll { get; set; }

        /// <summary>
        /// References for .NET platform only
        /// </summary>
        public string[] References { get; set; }

        /// <summary>
        /// Passed unchanged to the code generator; null leaves the choice to it.
        /// </summary>
        public int? MaxDegreeOfParallelism { get; set; }


        public void BuildCoreServicesClients()
        {
            if (string.IsNullOrEmpty(FrontendFrameworkDll))
                throw new Exception("FrontendFrameworkDll property must be set");
            if (!File.Exists(FrontendFrameworkDll))
                throw new Exception(string.Format("FrontendFrameworkDll '{0}' does not exist", FrontendFrameworkDll));

            // The directory is created before the try block, so the finally clause always has a
            // path to delete.
            DirectoryInfo codeDir = FileUtilities.CreateTempDirectory();

            try
            {
                log.LogDebug(null, "generating code...");
                CoreServicesClientsCodeGenerator generator = new CoreServicesClientsCodeGenerator(FrontendFrameworkDll);
                generator.Platform = this.Platform;
                // The libs directory is forwarded only for Silverlight; for .NET the generator
                // never receives it.
                if (this.Platform == TargetFramework.Silverlight)
                    generator.SilverlightLibsDirectory = this.SilverlightLibsDirectory;
                generator.MaxDegreeOfParallelism = this.MaxDegreeOfParallelism;
                generator.GenerateServicesClientsCode(codeDir.FullName);
                log.LogDebug(null, "compiling...");
                if (this.Platform == TargetFramework.DotNet)
                    this.CompileNet(codeDir.FullName);
                else
                    this.CompileForSL(codeDir.FullName);
            }
            catch (Exception ex)
            {
                log.LogException(null, ex);
                // The failure is logged and still propagated, so the caller sees it after the
                // finally clause has cleaned up.
                throw ex;
            }
            finally
            {
                // A failed delete is only logged, so it does not replace the result or the
                // exception of the build itself.
                try
                {
                    log.LogDebug(null, "deleting temp code directory '{0}'", codeDir.FullName);
                    FileUtilities.DirectoryDelete(codeDir.FullName, true);
                }
                catch (Exception ex)
                {
                    log.LogError(null, ex, string.Format("couldn't delete temp code directory '{0}'", codeDir.FullName));
                }
            }
        }


        /// <summary>
        /// File names resolved against SilverlightLibsDirectory in CompileForSL; they are not
        /// loaded into the current process.
        /// </summary>
        private static string[] SilverLightReferences = 
                { 
                    "mscorlib.dll",
                    "system.dll",
                    "System.Core.dll",
                    "System.Net.dll",
                    "System.Windows.dll",
                    "System.Windows.Browser.dll",
                    "System.Xml.dll",
                    "System.Runtime.Serialization.dll",
                    "System.ServiceModel.dll"
                };

        /// <summary>
        /// Assembly names loaded with AssemblyHandling.TryLoad in CompileNet, so that their on-disk
        /// locations can be passed to the compiler.
        /// </summary>
        private static string[] DotNetReferences = 
                { 
                    "mscorlib.dll",
                    "System.dll",
                    "System.Data.dll",
                    "System.Core.dll",
                    "System.Runtime.Serialization.dll",
                    "System.ServiceModel.dll"
                };


        private void CompileNet(string codeDir)
        {
            // The set removes duplicate paths, so a path found both as a framework assembly
            // location and in References reaches the compiler once.
            HashSet<string> references = new HashSet<string>();
            references.Add(this.FrontendFrameworkDll);

            foreach (string assemblyName in DotNetReferences)
            {
                // A name that cannot be loaded stops the build with an exception before any
                // compilation is attempted.
                Assembly assembly = AssemblyHandling.TryLoad(assemblyName);
                if (assembly == null)
                    throw new Exception(string.Format("assembly '{0}' could not be loaded", assemblyName));
                if (string.IsNullOrEmpty(assembly.Location))
                    continue; // The Assembly is likely in the GAC and thus won't be an issue for the build. If it is not, then it will be picked up and added with the References property.
                if (!references.Contains(assembly.Location))
                    references.Add(assembly.Location);
            }

            // Caller-supplied references are added after the framework ones; a null References
            // array is treated as empty.
            foreach (string reference in this.References ?? new string[0])
            {
                if (!references.Contains(reference))
                    references.Add(reference);
            }

            log.LogDebug(null, "compiling dll");
            // The output file name is fixed, so repeated builds into the same OutputDir target the
            // same CoreServicesClients.Net.dll.
            CodeCompiler.CompileFromDirectory(codeDir,
                                              Path.Combine(this.OutputDir, "CoreServicesClients.Net.dll"),
                                              this.IncludeDebugInfo,
                                              TargetFramework.DotNet,
                                              references.ToArray());
        }


        private void CompileForSL(string codeDir)
        {
            // Every reference below is built from this directory, so it cannot be empty here.
            if (string.IsNullOrEmpty(this.SilverlightLibsDirectory))
                throw new Exception("SilverlightLibsDirectory property must be set");

            HashSet<string> references = new HashSet<string>();
            references.Add(this.FrontendFrameworkDll);

            foreach (string assemblyName in SilverLightReferences)
            {
                // Each reference is the libs directory joined with a fixed file name, for example
                // directory D plus System.Windows.dll; the References property plays no part on
                // this path.
                references.Add(Path.Combine(this.SilverlightLibsDirectory, assemblyName));
            }

            log.LogDebug(null, "compiling dll");
            // Produces CoreServicesClients.SL.dll in OutputDir, compiled for the Silverlight
            // target.
            CodeCompiler.CompileFromDirectory(codeDir,
                                              Path.Combine(this.OutputDir, "CoreServicesClients.SL.dll"),
                                              this.IncludeDebugInfo,
                                              TargetFramework.Silverlight,
                                              references.ToArray());
        }

    }
}
