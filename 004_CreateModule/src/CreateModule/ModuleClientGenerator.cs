/*
 * Builds a module's generated services-client DLL for either Silverlight or .NET from its service
 * DLLs. Both methods follow the same path. They check the required inputs, then walk each
 * referenced module directory to register its ServicesDlls folder with AssemblyHandling and
 * collect its prebuilt client DLL. Next they add the core and frontend framework DLLs and any
 * extra references, configure a ModuleServicesClients instance and call BuildServicesClients.
 * Directories are registered before the build, so later TryLoad calls search them. Each method
 * returns the generator's ResultingDataTypes, or an empty array when that is null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DecisionsFramework.Utilities;
using ZenreLia.ServicesClients;
using System.Xml.Serialization;
using DecisionsFramework;

namespace CreateModule
{
    class ModuleClientGenerator
    {
        private static Log log = new Log(typeof(ModuleClientGenerator));

        /// <summary>
        /// Produces ModuleName.ServicesClients.SL.dll in OutputDirectory. Throws a plain Exception
        /// when no service DLL is given or one of the three Silverlight paths is empty, and a
        /// ToolException when a referenced module directory does not exist.
        /// </summary>
        public static string[] GenerateModuleSilverlightClients(CreateModuleInfo createInfo, TextWriter output, TextReader input)
        {
            if (createInfo.Resources.ServicesDlls.IsEmpty())
                throw new Exception("at least one service dll must be specified");
            if (string.IsNullOrEmpty(createInfo.Clients.SLFrontendFrameworkDll))
                throw new Exception("DecisionsFramework.SL.dll location must be specified");
            if (string.IsNullOrEmpty(createInfo.Clients.SilverLightsSDKAssembliesPath))
                throw new Exception("Silverlights assemblies directory must be specified");
            if (string.IsNullOrEmpty(createInfo.Clients.SLCoreDll))
                throw new Exception("CoreServicesClients.SL.dll location must be specified");

            // clientVersionDlls collects full paths, so the same DLL given by a relative and an
            // absolute path is kept once.
            HashSet<string> usedModules = new HashSet<string>();
            HashSet<string> clientVersionDlls = new HashSet<string>();

            if (!createInfo.Dependencies.IsEmpty())
            {
                Console.WriteLine("checking referenced modules...");
                // Each dependency is a module directory. A missing directory stops the whole
                // build, while a missing ServicesDlls subfolder only logs a warning.
                foreach (string depPath in createInfo.Dependencies)
                {
                    if (!Directory.Exists(depPath))
                        throw new ToolException(string.Format("referenced module '{0}' does not exists.", depPath));

                    DirectoryInfo depDir = new DirectoryInfo(depPath);

                    string depName = depDir.Name;

                    if (usedModules.Contains(depPath))
                        continue;

                    DirectoryInfo resideSvcInPath = new DirectoryInfo(Path.Combine(depPath, "ServicesDlls"));
                    if (resideSvcInPath.Exists)
                    {
                        AssemblyHandling.AddCustomDirectory(resideSvcInPath.FullName);
                    }
                    else
                    {
                        log.LogWarn(null, string.Format("services directory '{0}' does not exist",
                           Path.Combine(depPath, "ServicesDlls")));
                    }



                    // Builds the path of the dependency's own Silverlight client DLL from its
                    // folder name: depPath "C:\mods\Foo" gives
                    // "C:\mods\Foo\ServiceClientDlls\Foo.ServicesClients.SL.dll". It is referenced
                    // only if the file exists.
                    string referencedModule = (depPath + "\\ServiceClientDlls\\" + depName + ".ServicesClients.SL.dll");

                    if (File.Exists(referencedModule))
                        clientVersionDlls.Add(new FileInfo(referencedModule).FullName);

                    usedModules.Add(depName);
                }
            }

            // FileInfo resolves relative paths against the current directory, so these paths are
            // absolute before they reach the generator.
            clientVersionDlls.Add(new FileInfo(createInfo.Clients.SLCoreDll).FullName);
            clientVersionDlls.Add(new FileInfo(createInfo.Clients.SLFrontendFrameworkDll).FullName);

            //load additional dependencies
            List<string> foundInDirs = new List<string>();
            // Shared References and Silverlight-only SLReferences are merged and de-duplicated.
            // Each folder holding one is registered once, so TryLoad can also search the
            // assemblies stored beside them.
            foreach (string dependency in Enumerable.Concat(createInfo.Clients.References ?? new string[0], createInfo.Clients.SLReferences ?? new string[0]).Distinct())
            {
                FileInfo fi = new FileInfo(dependency);
                if (!foundInDirs.Contains(fi.DirectoryName))
                {
                    foundInDirs.Add(fi.DirectoryName);
                }

                clientVersionDlls.Add(fi.FullName);
            }
            foreach (var foundInDir in foundInDirs)
            {
                AssemblyHandling.AddCustomDirectory(foundInDir);
            }
            

            // Service DLL paths are made absolute before generation. The output file lands
            // directly in OutputDirectory under the module name.
            ModuleServicesClients moduleClientsGenerator = new ModuleServicesClients(
                Path.Combine(createInfo.OutputDirectory, createInfo.ModuleName + ".ServicesClients.SL.dll"),
                createInfo.Resources.ServicesDlls.Select(path => new FileInfo(path).FullName).ToArray());
            moduleClientsGenerator.FrontendFrameworkDll = createInfo.Clients.SLFrontendFrameworkDll;
            moduleClientsGenerator.CoreServicesClientsDll = createInfo.Clients.SLCoreDll;
            // Referenced clients are the dependency client DLLs, the core and frontend DLLs and
            // the extra references.
            moduleClientsGenerator.ReferencedClientsAssemblies = clientVersionDlls.Distinct().ToArray();
            // Null leaves the degree of parallelism to the generator; a set value is also echoed
            // in the progress message.
            moduleClientsGenerator.MaxDegreeOfParallelism = createInfo.MaxDegreeOfParallelism;
            moduleClientsGenerator.IncludeDebugInfo = true;
            moduleClientsGenerator.Platform = DecisionsFramework.Utilities.TargetFramework.Silverlight5;
            moduleClientsGenerator.SilverlightLibsDirectory = createInfo.Clients.SilverLightsSDKAssembliesPath;
            if (createInfo.MaxDegreeOfParallelism.HasValue)
                output.WriteLine("creating {0}.ServicesClients.SL.dll, MaxDegreeOfParallelism = {1}....", createInfo.ModuleName, createInfo.MaxDegreeOfParallelism);
            else
                output.WriteLine("creating {0}.ServicesClients.SL.dll....", createInfo.ModuleName);

            // Any exception thrown here propagates, and "done." is not written.
            moduleClientsGenerator.BuildServicesClients();

            output.WriteLine("done.");

            return moduleClientsGenerator.ResultingDataTypes ?? new string[0];
        }


        /// <summary>
        /// The .NET counterpart of GenerateModuleSilverlightClients. It produces
        /// ModuleName.ServicesClients.Net.dll, needs no Silverlight SDK path, merges References
        /// with NetReferences and looks for each dependency's ServicesClients.Net.dll instead.
        /// </summary>
        public static string[] GenerateModuleNetClients(CreateModuleInfo createInfo, TextWriter output, TextReader input)
        {
            if (createInfo.Resources.ServicesDlls.IsEmpty())
                throw new Exception("at least one service dll must be specified");
            if (string.IsNullOrEmpty(createInfo.Clients.DotNetFrontendFrameworkDll))
                throw new Exception("DecisionsFramework.Net.dll location must be specified");
            if (string.IsNullOrEmpty(createInfo.Clients.DotNetCoreDll))
                throw new Exception("CoreServicesClients.Net.dll location must be specified");

            HashSet<string> usedModules = new HashSet<string>();
            HashSet<string> clientVersionDlls = new HashSet<string>();

            if (!createInfo.Dependencies.IsEmpty())
            {
                Console.WriteLine("checking referenced modules...");
                foreach (string depPath in createInfo.Dependencies)
                {
                    if (!Directory.Exists(depPath))
                        throw new ToolException(string.Format("referenced module '{0}' does not exists.", depPath));

                    DirectoryInfo depDir = new DirectoryInfo(depPath);

                    string depName = depDir.Name;

                    if (usedModules.Contains(depPath))
                        continue;

                    DirectoryInfo resideSvcInPath = new DirectoryInfo(Path.Combine(depPath, "ServicesDlls"));
                    if (resideSvcInPath.Exists)
                    {
                        AssemblyHandling.AddCustomDirectory(resideSvcInPath.FullName);
                    }
                    else
                    {
                        log.LogWarn(null, string.Format("services directory '{0}' does not exist",
                           Path.Combine(depPath, "ServicesDlls")));
                    }



                    // For example, depPath "C:\mods\Foo" gives
                    // "C:\mods\Foo\ServiceClientDlls\Foo.ServicesClients.Net.dll", which is added
                    // only when it exists.
                    string referencedModule = (depPath + "\\ServiceClientDlls\\" + depName + ".ServicesClients.Net.dll");

                    if (File.Exists(referencedModule))
                        clientVersionDlls.Add(new FileInfo(referencedModule).FullName);

                    usedModules.Add(depName);
                }
            }

            clientVersionDlls.Add(new FileInfo(createInfo.Clients.DotNetCoreDll).FullName);
            clientVersionDlls.Add(new FileInfo(createInfo.Clients.DotNetFrontendFrameworkDll).FullName);

            //load additional dependencies
            List<string> foundInDirs = new List<string>();
            foreach (string dependency in Enumerable.Concat(createInfo.Clients.References ?? new string[0], createInfo.Clients.NetReferences ?? new string[0]).Distinct())
            {
                FileInfo fi = new FileInfo(dependency);
                if (!foundInDirs.Contains(fi.DirectoryName))
                {
                    foundInDirs.Add(fi.DirectoryName);
                }

                clientVersionDlls.Add(fi.FullName);
            }
            foreach (var foundInDir in foundInDirs)
            {
                AssemblyHandling.AddCustomDirectory(foundInDir);
            }


            ModuleServicesClients moduleClientsGenerator = new ModuleServicesClients(
                Path.Combine(createInfo.OutputDirectory, createInfo.ModuleName + ".ServicesClients.Net.dll"),
                createInfo.Resources.ServicesDlls.Select(path => new FileInfo(path).FullName).ToArray());
            moduleClientsGenerator.FrontendFrameworkDll = createInfo.Clients.DotNetFrontendFrameworkDll;
            moduleClientsGenerator.CoreServicesClientsDll = createInfo.Clients.DotNetCoreDll;
            moduleClientsGenerator.ReferencedClientsAssemblies = clientVersionDlls.Distinct().ToArray();
            moduleClientsGenerator.MaxDegreeOfParallelism = createInfo.MaxDegreeOfParallelism;
            moduleClientsGenerator.IncludeDebugInfo = true;
            // Unlike the Silverlight build, no SilverlightLibsDirectory is set for this target.
            moduleClientsGenerator.Platform = DecisionsFramework.Utilities.TargetFramework.Net;
            if (createInfo.MaxDegreeOfParallelism.HasValue)
                output.WriteLine("creating {0}.ServicesClients.Net.dll, MaxDegreeOfParallelism = {1}....", createInfo.ModuleName, createInfo.MaxDegreeOfParallelism);
            else
                output.WriteLine("creating {0}.ServicesClients.Net.dll...", createInfo.ModuleName);

            moduleClientsGenerator.BuildServicesClients();

            output.WriteLine("done.");


            return moduleClientsGenerator.ResultingDataTypes ?? new string[0];
        }

    }
}
