using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using DecisionsFramework;
using DecisionsFramework.Utilities;
using ZenreLia.ServicesClients.Generators;

namespace ZenreLia.ServicesClients
{   
    #region Module Services Clients

    /// <summary>
    /// Builds one client proxy assembly from a set of service assemblies. Set FrontendFrameworkDll,
    /// and for Silverlight SilverlightLibsDirectory, before calling BuildServicesClients.
    /// </summary>
    public class ModuleServicesClients
    {
        private readonly DecisionsFramework.Log log = new DecisionsFramework.Log(typeof(ModuleServicesClients));

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="outputAssemblyPath">the path of the output assembly</param>
        /// <param name="servicesAssemblies">the assemblies containing the services for which the services clients will be generated. it must be an assembly containing service implementations</param>        
        public ModuleServicesClients(string outputAssemblyPath, string[] servicesAssemblies)
        {
            // Both arguments are checked here because BuildServicesClients relies on them without
            // checking again.
            if (string.IsNullOrEmpty(outputAssemblyPath)) throw new ArgumentException("outputAssemblyPath cannot be null nor empty", "outputAssemblyPath");
            if (ArrayUtilities.IsEmpty(servicesAssemblies)) throw new ArgumentException("at least one service assembly file must be specified", "servicesAssemblies");

            this.OutputAssemblyPath = outputAssemblyPath;
            // Defaults to desktop .NET. Callers switch to Silverlight through the Platform setter
            // before building.
            this.Platform = TargetFramework.DotNet;            
            this.ServicesAssembliesFiles = servicesAssemblies;
        }

        /// <summary>
        /// the path to the compiled services assembly file
        /// </summary>
        public string[] ServicesAssembliesFiles
        {
            get;
            private set;
        }

        /// <summary>
        /// the path where the genreated assembly file will be created
        /// </summary>
        public string OutputAssemblyPath
        {
            get;
            private set;
        }

        /// <summary>
        /// the debug mode used to compile the generated code
        /// </summary>
        public bool IncludeDebugInfo
        {
            get;
            set;
        }

        /// <summary>
        /// the target platform used by CSharp generator
        /// </summary>
        public TargetFramework Platform
        {
            get;
            set;
        }

        /// <summary>
        /// the directory containing silverlight dlls. used only for silverlight platform
        /// </summary>
        public string SilverlightLibsDirectory
        {
            get;
            set;
        }

        /// <summary>
        /// the Frontend Framework dll that holds all the referenced interfaces it mustn't be null
        /// </summary>
        public string FrontendFrameworkDll
        {
            get;
            set;
        }

        /// <summary>
        /// the core services clients dll that holds all the core services clients. can be null
        /// </summary>
        public string CoreServicesClientsDll
        {
            get;
            set;
        }

        /// <summary>
        /// the managed/installed services clients dlls
        /// </summary>
        public string[] ReferencedClientsAssemblies
        {
            get;
            set;
        }

        /// <summary>
        /// the resulting data types from the last invocation of BuildServicesClients. otherwise it returns empty array
        /// </summary>
        public string[] ResultingDataTypes
        {
            // Returns a fresh empty array before the first build, so callers never get null.
            get { return resultingDataTypes ?? new string[0]; }
        }
        
        /// <summary>
        /// specifies how many projects can be compiled in parallel.
        /// </summary>
        public int? MaxDegreeOfParallelism
        {
            get;
            set;
        }

        /// <summary>
        /// builds client services proxies from services in the specified assembly. this method builds an
        /// updated assembly with all the necessary proxies.
        /// </summary>
        public void BuildServicesClients()
        {
            // The frontend framework dll is always passed as a compile reference, so a missing
            // file is reported here instead of as a compiler error later.
            if (string.IsNullOrEmpty(FrontendFrameworkDll)) throw new Exception("FrontendFrameworkDll property must be set");
            if (!File.Exists(FrontendFrameworkDll)) throw new Exception(string.Format("FrontendFrameworkDll '{0}' does not exist", FrontendFrameworkDll));
            
            // Each build gets its own temp folder, so stale code from an earlier run can never be
            // compiled in.
            var tempDir = FileUtilities.CreateTempDirectory();
            try
            {
                log.LogDebug(null, "generating code...");
                var generator = new ModuleServicesClientsCodeGenerator(FrontendFrameworkDll, CoreServicesClientsDll);
                generator.ReferencedClientsAssemblies = ReferencedClientsAssemblies;
                generator.Platform = this.Platform;
                generator.MaxDegreeOfParallelism = MaxDegreeOfParallelism;
                // Setting SL directory if deploygin to silverlight
                if (this.Platform == TargetFramework.Silverlight)
                    generator.SilverlightLibsDirectory = this.SilverlightLibsDirectory;
                generator.GenerateFromAssemblies(tempDir.FullName, ServicesAssembliesFiles);
                // Stored before the empty-output check, so ResultingDataTypes reflects this run
                // even when NoCodeGeneratedException is thrown.
                resultingDataTypes = generator.ResultingDataTypes;
                // Only the top level of the temp folder is checked. A run that writes no files
                // fails here instead of producing an empty assembly.
                if (tempDir.GetFiles().Length == 0) throw new NoCodeGeneratedException();

                log.LogDebug(null, "compiling...");
                // Any Platform value other than DotNet takes the Silverlight path.
                if (this.Platform == TargetFramework.DotNet)
                {
                    CompileNet(tempDir.FullName);
                }
                else
                {
                    CompileForSL(tempDir.FullName);
                }
            }
            finally
            {
                // A failed cleanup is only logged, so it cannot hide the exception or the result
                // of the build itself.
                try
                {
                    log.LogDebug(null, "deleting temp code directory '{0}'", tempDir.FullName);
                    FileUtilities.DirectoryDelete(tempDir.FullName, true);
                }
                catch (Exception ex)
                {
                    log.LogError(null, ex, string.Format("couldn't delete temp code directory '{0}'", tempDir.FullName));
                }
            }
        }

        private void CompileNet(string codeDir)
        {
            // by default we reference our frontend framework
            HashSet<string> referencedDlls = new HashSet<string>();
            // A HashSet drops duplicates when the same dll is also listed in
            // ReferencedClientsAssemblies.
            referencedDlls.Add(FrontendFrameworkDll);
            // CoreServicesClientsDll may be null, and in that case the null is added to the set as
            // it is.
            referencedDlls.Add(CoreServicesClientsDll);
            if (ReferencedClientsAssemblies != null)
            {
                // The set is rebuilt from a concatenation rather than extended in place. The
                // result is the same union without duplicates.
                referencedDlls = new HashSet<string>(referencedDlls.Concat(ReferencedClientsAssemblies));
            }

            //also add the referenced dlls explicitly specified
            foreach (string dotNetReference in DotNetReferences)
            {
                // Framework references are resolved to the location of the loaded assembly, so the
                // compiler gets full paths rather than bare file names.
                Assembly referencedAssembly = AssemblyHandling.TryLoad(dotNetReference);
                if (referencedAssembly == null) throw new Exception(string.Format("assembly '{0}' could not be loaded", dotNetReference));
                // Assemblies without a file location cannot be passed to the compiler and are
                // skipped.
                if (String.IsNullOrEmpty(referencedAssembly.Location)) continue;
                if (!referencedDlls.Contains(referencedAssembly.Location))
                    referencedDlls.Add(referencedAssembly.Location);
            }

            log.LogDebug( null, "compiling dll");
            CodeCompiler.CompileFromDirectory(codeDir, OutputAssemblyPath, IncludeDebugInfo, TargetFramework.DotNet, referencedDlls.ToArray());        
        }
       
        /// <summary>
        /// File names are resolved against SilverlightLibsDirectory, not against the running
        /// desktop framework.
        /// </summary>
        static string[] SilverLightReferences = new string[] {
                                    "mscorlib.dll",
                                    "system.dll",
                                    "System.Core.dll",
                                    "System.Net.dll",
                                    "System.Windows.dll",
                                    "System.Windows.Browser.dll",
                                    "System.Xml.dll",
                                    "System.Runtime.Serialization.dll",                                    
                                    "System.ServiceModel.dll"};

        private void CompileForSL(string codeDir)
        {
            // Checked only on this path, because SilverlightLibsDirectory has no meaning for
            // desktop builds.
            if (string.IsNullOrEmpty(SilverlightLibsDirectory))
                throw new Exception("SilverlightLibsDirectory property must be set");
            // by default we reference our frontend framework
            HashSet<string> referencedDlls = new HashSet<string>();
            referencedDlls.Add(FrontendFrameworkDll);
            referencedDlls.Add(CoreServicesClientsDll);
            if (ReferencedClientsAssemblies != null)
            {
                referencedDlls = new HashSet<string>(referencedDlls.Concat(ReferencedClientsAssemblies));
            }

            //also add the referenced dlls explicitly specified
            foreach (string silverlightReference in SilverLightReferences)
            {
                // These paths are not checked for existence, so a wrong directory only shows up
                // when compiling.
                referencedDlls.Add(Path.Combine(SilverlightLibsDirectory, silverlightReference));         
            }

            log.LogDebug(null, "compiling dll");

            CodeCompiler.CompileFromDirectory(codeDir, OutputAssemblyPath, IncludeDebugInfo, TargetFramework.Silverlight, referencedDlls.ToArray());     
        }

        static string[] DotNetReferences = new string[] {                
                "mscorlib.dll",
                "System.dll",
                "System.Core.dll",
                "System.Runtime.Serialization.dll",
                "System.ServiceModel.dll"
        };

        private string[] resultingDataTypes;
    }
    #endregion Module Services Clients   
}
