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
    /// <summary>
    /// Builds client proxies for one assembly created at runtime. Output goes to a fixed file name
    /// under OutputDir, one name for each platform.
    /// </summary>
    public class RuntimeCompiledAssemblyServicesClients
    {
        private readonly DecisionsFramework.Log log = new DecisionsFramework.Log(typeof(RuntimeCompiledAssemblyServicesClients));

        static string[] SilverLightReferences = new string[] {
                                    "mscorlib.dll",
                                    "system.dll",
                                    "System.Core.dll",
                                    "System.Net.dll",
                                    "System.Windows.dll",
                                    "System.Windows.Browser.dll",
                                    "System.Xml.dll",
                                    "System.Runtime.Serialization.dll",                                    
                                    "System.ServiceModel.dll" };

        static string[] DotNetReferences = new string[] {                
                "mscorlib.dll",
                "System.dll",
                "System.Core.dll",
                "System.Runtime.Serialization.dll",
                "System.ServiceModel.dll" };

        private readonly Assembly runtimeCompiledAssembly;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="runtimeCompiledAssembly">the dynamic assembly to build the client for</param>
        /// <param name="outputDir">the output directory of the generated assembly</param>
        public RuntimeCompiledAssemblyServicesClients(Assembly runtimeCompiledAssembly, string outputDir)
        {
            // OutputDir is only combined with a file name and never created here, so it must
            // already exist.
            if (string.IsNullOrEmpty(outputDir)) throw new ArgumentException("outputDir cannot be null nor empty", "outputDir");
            if(runtimeCompiledAssembly == null) throw new ArgumentNullException("runtimeCompiledAssembly");

            this.runtimeCompiledAssembly = runtimeCompiledAssembly;
            this.OutputDir = outputDir;
            this.Platform = TargetFramework.DotNet;
        }

        /// <summary>
        /// the directory where the client .dlls will be written
        /// </summary>
        public string OutputDir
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
        public string[] ModulesServicesClientsDlls
        {
            get;
            set;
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
        /// builds client services proxies from runtime compiled assembly. this method builds an
        /// updated assembly with all the necessary proxies.
        /// </summary>
        public void BuildServicesClients()
        {
            if (string.IsNullOrEmpty(FrontendFrameworkDll)) throw new Exception("FrontendFrameworkDll property must be set");
            if (!File.Exists(FrontendFrameworkDll)) throw new Exception(string.Format("FrontendFrameworkDll '{0}' does not exist", FrontendFrameworkDll));
            
            var tempDir = FileUtilities.CreateTempDirectory();
            try
            {
                log.LogDebug(null, "generating code...");
                // A null module clients list becomes an empty array, because the generator
                // constructor takes it directly.
                var generator = new RuntimeCompiledAssemblyServicesClientsCodeGenerator(runtimeCompiledAssembly, FrontendFrameworkDll, CoreServicesClientsDll, ModulesServicesClientsDlls ?? new string[] { });
                generator.Platform = this.Platform;                
                // Setting SL directory if deploying to silverlight
                if (this.Platform == TargetFramework.Silverlight)
                    generator.SilverlightLibsDirectory = this.SilverlightLibsDirectory;
                generator.GenerateCode(tempDir.FullName);
                // This is set after GenerateCode has already run, so it has no effect on that
                // generation call.
                generator.MaxDegreeOfParallelism = MaxDegreeOfParallelism;
                // An empty temp folder means nothing was generated. The exception stops the run
                // before an empty assembly is compiled.
                if (tempDir.GetFiles().Length == 0) throw new NoCodeGeneratedException();

                log.LogDebug(null, "compiling...");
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
                // Cleanup errors are only logged, so a compile failure still reaches the caller
                // unchanged.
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
            referencedDlls.Add(FrontendFrameworkDll);
            referencedDlls.Add(CoreServicesClientsDll);
            if (ModulesServicesClientsDlls != null)
            {
                // Rebuilding the set from the concatenation keeps each module client dll only
                // once.
                referencedDlls = new HashSet<string>(referencedDlls.Concat(ModulesServicesClientsDlls));
            }

            //also add the referenced dlls explicitly specified
            foreach (string dotNetReference in DotNetReferences)
            {
                Assembly referencedAssembly = AssemblyHandling.TryLoad(dotNetReference);
                if (referencedAssembly == null) throw new Exception(string.Format("assembly '{0}' could not be loaded", dotNetReference));
                // Assemblies without a location on disk cannot be referenced by path, so they are
                // skipped.
                if (String.IsNullOrEmpty(referencedAssembly.Location)) continue;
                if(!referencedDlls.Contains(referencedAssembly.Location))
                    referencedDlls.Add(referencedAssembly.Location);
            }

            log.LogDebug(null, "compiling dll");

            // The file name is fixed, so each build overwrites the previous .NET client assembly
            // in OutputDir.
            CodeCompiler.CompileFromDirectory(codeDir, Path.Combine(OutputDir, "RuntimeCompiledAssemblyServicesClients.Net.dll"), IncludeDebugInfo, TargetFramework.DotNet, referencedDlls.ToArray());     
        }

        private void CompileForSL(string codeDir)
        {
            if (string.IsNullOrEmpty(SilverlightLibsDirectory))
                throw new Exception("SilverlightLibsDirectory property must be set");
            // by default we reference our frontend framework
            HashSet<string> referencedDlls = new HashSet<string>();
            referencedDlls.Add(FrontendFrameworkDll);
            referencedDlls.Add(CoreServicesClientsDll);
            if (ModulesServicesClientsDlls != null)
            {
                referencedDlls = new HashSet<string>(referencedDlls.Concat(ModulesServicesClientsDlls));
            }

            //also add the referenced dlls explicitly specified
            foreach (string silverlightReference in SilverLightReferences)
            {
                referencedDlls.Add(Path.Combine(SilverlightLibsDirectory, silverlightReference));         
            }

            log.LogDebug(null, "compiling dll");

            // Uses a separate fixed name from the .NET output, so both platform builds can sit in
            // the same OutputDir.
            CodeCompiler.CompileFromDirectory(codeDir, Path.Combine(OutputDir,"RuntimeCompiledAssemblyServicesClients.SL.dll"), IncludeDebugInfo, TargetFramework.Silverlight, referencedDlls.ToArray());     
        }
    }
}
