/*
 * Regenerates the client proxy assemblies for installed services on each supported platform.
 * UpdateServicesClients resolves each service's interface type, groups the contract types by the
 * assembly that declares them, and calls Generate only when ServiceClientHelper reports that those
 * assemblies need an update. Generate runs the shared handler list in order. For each handler it
 * recreates the code directory, gathers contract descriptions once and reuses them, configures the
 * handler's generator, compiles through GenerateCodeAndAssembly, then post-processes. Any failure
 * is logged and rethrown, which stops the remaining handlers, and CleanUpServicesClientsCode
 * empties the same handlers' code directories.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.IO;
using System.Runtime.CompilerServices;
using DecisionsFramework;
using DecisionsFramework.Utilities;
using System.Linq;
using DecisionsFramework.ServiceLayer;
using ZenreLia.ServicesClients.Generators;
using ZenreLia.ServicesClients.Utilities;
using ZenreLia.ServicesClients.Handlers;

namespace ZenreLia.ServicesClients
{
    public static class ServiceClientHandling
    {
        /// <summary>
        /// Logs under the "Server" name rather than under this type.
        /// </summary>
        private static DecisionsFramework.Log log = new DecisionsFramework.Log("Server");
        private static Assembly frameworkAssembly = typeof(DecisionsFramework.ServiceLayer.Services.Folder.IFolderService).Assembly;

        /// <summary>
        /// Shared by UpdateServicesClients and CleanUpServicesClientsCode; array order is the order
        /// Generate processes platforms, so .NET contracts are described first and a .NET failure
        /// prevents the Silverlight build.
        /// </summary>
        private static IServicesClientsHandler[] handlers = new IServicesClientsHandler[] { new DotNetHandler(), new SilverLightHandler() };


        /// <param name="servicesInfo"> info about all the installed module platform independent services who will be used to build the .dlls </param>
        public static void UpdateServicesClients(ServiceInfo[] servicesInfo)
        {
            // Both checks run before any type resolution, so every entry either adds a contract
            // type or throws, and Generate never receives an empty dictionary.
            if (servicesInfo == null) throw new ArgumentException("servicesInfo argument cannot be null", "servicesInfo");
            if (servicesInfo.Length == 0) throw new ArgumentException("servicesInfo length cannot be 0", "servicesInfo");            

            // Keys are the assemblies declaring the interfaces; e.g. three services whose
            // interfaces live in two assemblies give two keys, one holding two ContractTypes and
            // one holding one.
            Dictionary<Assembly, List<ContractType>> installedContractsTypes = new Dictionary<Assembly, List<ContractType>>();                        
            foreach (var serviceInfo in servicesInfo)
            {
                // A lookup miss is logged only when error logging is on but always aborts the
                // whole update, so no partial dictionary is passed on.
                Type serviceInterfaceType = TypeUtilities.FindTypeByFullName(serviceInfo.ServiceInterfaceName,true);
                if (serviceInterfaceType == null) 
                {
                    if (log.IsErrorEnabled)
                        log.LogError(null, "Service Interface Type " + serviceInfo.ServiceInterfaceName + " was not found");
                    throw new Exception("Service Interface Type " + serviceInfo.ServiceInterfaceName + " was not found");                    
                }
                // The list is created on an assembly's first interface, so later interfaces from
                // that assembly append to it.
                if (! installedContractsTypes.ContainsKey(serviceInterfaceType.Assembly))
                {
                    installedContractsTypes.Add(serviceInterfaceType.Assembly, new List<ContractType>());                   
                }
                installedContractsTypes[serviceInterfaceType.Assembly].Add(new ContractType(serviceInterfaceType, serviceInfo.ServiceName));                
            }

            // Only the declaring assemblies feed the up-to-date check; service names play no part
            // in deciding whether to regenerate.
            if (ServiceClientHelper.NeedsUpdate(installedContractsTypes.Keys.ToArray()))
            {
                log.LogDebug(null, "update is required, generating services clients");
                Generate(installedContractsTypes, handlers);
            }
            else
            {
                log.LogDebug(null, "update is not required");
            }           
        }

        /// <summary>
        /// Deletes only the files directly inside each code directory, not subdirectories; a
        /// missing directory or the first undeletable file throws, leaving later files and handlers
        /// untouched.
        /// </summary>
        internal static void CleanUpServicesClientsCode()
        {
            foreach (var handler in handlers)
            {
                if (!handler.CodeDirectory.Exists)
                    throw new Exception("code directory " + handler.CodeDirectory.FullName + " does not exist");
                foreach (var file in handler.CodeDirectory.GetFiles())
                {
                    try
                    {
                        file.Delete();
                    }
                    catch (Exception ex)
                    {
                        if (log.IsErrorEnabled)
                        {
                            log.LogError(null, "error cleaning up code directory "
                                     + handler.CodeDirectory.FullName + ". Code file " + file.Name
                                     + " cannot be deleted.");
                        }
                        throw new Exception("error cleaning up code directory "
                                     + handler.CodeDirectory.FullName + ". Code file " + file.Name
                                     + " cannot be deleted.", ex);
                    }
                }
            }
        }
       
        /// <summary>
        /// Generate client proxies for each service type in the services list.
        /// </summary>
        private static void Generate(Dictionary<Assembly, List<ContractType>> installedContractsTypes, IEnumerable<IServicesClientsHandler> generationInfo)
        {

            var installedAssemblies = new Dictionary<string, Assembly>();
            foreach (Assembly assembly in installedContractsTypes.Keys)
            {
                installedAssemblies.Add(Path.GetFileName(assembly.Location), assembly);
            }


            // let's get all the contracts first

            var contracts = new Dictionary<ContractType, ContractDescription>();

            foreach (var generationInfoEntry in generationInfo)
            {                
                // Each handler starts from an empty, freshly created code directory, so source
                // files from an earlier run cannot enter this compile.
                if (Directory.Exists(generationInfoEntry.CodeDirectory.FullName))
                    FileUtilities.DirectoryDelete(generationInfoEntry.CodeDirectory.FullName, true);
                Directory.CreateDirectory(generationInfoEntry.CodeDirectory.FullName);

                if (log.IsDebugEnabled) log.LogDebug(null, "getting contracts from contracts types");
                foreach (var assembly in installedContractsTypes.Keys)
                {
                    var contractTypes = installedContractsTypes[assembly];
                    // Contract types already described are filtered out: with two handlers the
                    // first pass describes every contract, and the second passes empty arrays and
                    // reuses the stored descriptions.
                    var contractTypesArray = contractTypes.Where(c=>!contracts.ContainsKey(c)).ToArray();
                    var contractsForAssembly = GetContracts(contractTypesArray, null);
                    foreach (var contract in contractsForAssembly)
                    {
                        // Merging by indexer means a repeated key overwrites instead of throwing.
                        contracts[contract.Key] = contract.Value;
                    }
                }

                if (log.IsDebugEnabled) log.LogDebug(null, "Generating Code and Assembly " + generationInfoEntry.OutputAssemblyPath);
                log.LogDebug(null, "Creating Generator. Handler : {0}", generationInfoEntry);
                AbstractServiceClientGenerator generator = generationInfoEntry.CreateGenerator();                
                // Debug info follows the server settings, read anew for each handler.
                generator.IncludeDebugInfo = DecisionsFramework.ServiceLayer.Settings.GetSettings().GenerateServiceClientsAssemblyDebugInfo;
                generator.AddKnownTypes(generationInfoEntry.GetKnownTypes());
                log.LogDebug(null, "Generating Code And Assembly. Generator : {0}", generator); 
                // The output path is checked only after the generator is configured; a null path
                // or missing parent directory throws before any code is generated for this
                // handler.
                if (generationInfoEntry.OutputAssemblyPath == null)
                {
                    log.LogError(null, string.Format("IServiceClientHandler.OutputAssemblyPath is null on generator '{0}'", generationInfoEntry));
                    throw new Exception(string.Format("IServiceClientHandler.OutputAssemblyPath is null on generator '{0}'", generationInfoEntry));
                }
                // A bare file name yields an empty directory name, which Directory.Exists rejects,
                // so the path must include an existing directory.
                string outputFilePath = Path.GetDirectoryName(generationInfoEntry.OutputAssemblyPath);
                if (!Directory.Exists(outputFilePath))
                {
                    log.LogError(null, string.Format("output assembly directory '{0}' does not exist", outputFilePath));
                    throw new Exception(string.Format("output assembly directory '{0}' does not exist", outputFilePath));
                }

                try
                {
                    // The wrapper keeps the original exception as inner; rethrowing ends the loop,
                    // so later handlers are neither generated nor post-processed.
                    GenerateCodeAndAssembly(generator, installedContractsTypes, contracts, generationInfoEntry.CodeDirectory.FullName, generationInfoEntry.OutputAssemblyPath, true);
                }
                catch (Exception platformProxiesGenerationException)
                {
                    if (log.IsErrorEnabled) log.LogError(null, platformProxiesGenerationException, "error generating Services Clients Code and Assembly");
                    throw new Exception("error generating Services Clients Code and Assembly", platformProxiesGenerationException);
                }

                log.LogDebug(null, "Post Processing Handler {0}", generationInfoEntry);
                try
                {
                    // Post-processing runs only after this handler's assembly compiled without
                    // throwing.
                    generationInfoEntry.PostProcess();
                }
                catch (Exception platformProxiesPostProcException)
                {
                    log.LogError(null, platformProxiesPostProcException, "error executing Post Processing Handler " + generationInfoEntry.ToString());
                    throw new Exception("error executing Post Processing Handler " + generationInfoEntry.ToString(), platformProxiesPostProcException);
                }
            }
        }

        private static Dictionary<ContractType, ContractDescription> GetContracts(IEnumerable<ContractType> contractsTypes, int? maxDegreeOfParallelism)
        {
            // Keys the input by interface type so each returned (Type, description) pair maps back
            // to its ContractType; ToDictionary throws if two contract types in one call share an
            // interface, e.g. one interface registered under two service names.
            Dictionary<Type, ContractType> types = contractsTypes.ToDictionary(x => x.InterfaceType);
            var contracts = new Dictionary<ContractType, ContractDescription>();

            var getContractResults = ServiceTypeUtility.GetContracts(types.Keys.ToArray(), true, true, maxDegreeOfParallelism);
            foreach (Tuple<Type, ContractDescription> getContractResult in getContractResults)
            {
                // Each result type is looked up in the input map, so only requested interfaces may
                // come back.
                ContractType contractType = types[getContractResult.Item1];
                contracts[contractType] = getContractResult.Item2;
            }
            return contracts;
        }

        /// <summary>
        /// Adds the contracts of every assembly to the generator and compiles them
        /// to the output assembly
        /// </summary>        
        private static void GenerateCodeAndAssembly(
            AbstractServiceClientGenerator generator,
            Dictionary<Assembly, List<ContractType>> contractsTypesToGenerate,
            Dictionary<ContractType, ContractDescription> contracts,
            string codeDirectory, 
            string outputAssemblyPath,
            bool mustRecompile)
        {
            // order modules by ref count, so modules with most references are processed last
            // this is to facilitate resolving references from our generated assemblies to other
            // generated assemblies
            if (contractsTypesToGenerate.Count > 0)
            {              
                Assembly[] assemblies = contractsTypesToGenerate.Keys.ToArray();
                // The loop below adds contracts in the order the array holds after this call.
                ServiceClientHelper.SortAssembliesByRefCount(assemblies);
                foreach (Assembly assembly in assemblies)
                {                        
                    // Builds this assembly's slice of the shared descriptions; the indexer throws
                    // if a contract type was not described earlier by GetContracts.
                    Dictionary<ContractType, ContractDescription> assemblyContracts = new Dictionary<ContractType, ContractDescription>();
                    foreach (ContractType contractType in contractsTypesToGenerate[assembly])
                    {
                        assemblyContracts.Add(contractType, contracts[contractType]);
                    }
                    if (log.IsDebugEnabled) log.LogDebug(null, "generating code for assembly " + assembly.FullName);
                    generator.AddAssemblyContracts(assemblyContracts, assembly);
                }
            }
            
            // Compile runs once, after all assemblies are added, writing to the single output
            // path; it would run even with an empty dictionary, though UpdateServicesClients never
            // passes one.
            generator.Compile(outputAssemblyPath);                        
        }
    }
}
