/*
 * Collects service contracts and data-contract types from one services assembly, writes
 * DataTypes.cs, and hands the contracts to the .NET or Silverlight client generator for the output
 * directory. Contract types come from service types that carry AutoRegisterServiceAttribute, minus
 * those whose interface full name is in KnownTypes, plus any custom contract types. Contract
 * descriptions are built in parallel by ServiceTypeUtility. Data types are generated first, and
 * the assembly names they report join KnownTypes in the set passed to the client generator. The
 * properties must be set before GenerateServicesClientsCode runs, and SilverlightLibsDirectory is
 * required for Silverlight.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Linq;
using System.ServiceModel.Description;
using DecisionsFramework;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.Utilities;
using ZenreLia.ServicesClients.Generators;

namespace ZenreLia.ServicesClients
{
    /// <summary>
    /// Code generator for Services Clients 
    /// </summary>
    internal class ServicesClientsCodeGenerator
    {
        /// <summary>
        /// Per-instance logger named after this class.
        /// </summary>
        readonly Log log = new Log(typeof(ServicesClientsCodeGenerator));




        
        /// <summary>
        /// Initializes a new instance of the <see cref="ServicesClientsCodeGenerator"/> class.
        /// </summary>
        /// <param name="servicesAssembly">The services assembly.</param>
        /// <exception cref="System.ArgumentNullException">servicesAssembly</exception>
        public ServicesClientsCodeGenerator(Assembly servicesAssembly)
        {
            if (servicesAssembly == null) throw new ArgumentNullException("servicesAssembly");
            this.servicesAssembly = servicesAssembly;
        }



        /// <summary>
        /// Fixed at construction; every custom contract type must come from this assembly.
        /// </summary>
        private Assembly servicesAssembly;


        /// <summary>
        /// Gets or sets the known types.
        /// </summary>
        /// <value>
        /// The known types.
        /// </value>
        public string[] KnownTypes { get; set; }


        /// <summary>
        /// Gets or sets the silverlight DLLs directory.
        /// </summary>
        /// <value>
        /// The silverlight directory.
        /// </value>
        public string SilverlightLibsDirectory { get; set; }


        /// <summary>
        /// Gets or sets the target platform.
        /// </summary>
        /// <value>
        /// The platform.
        /// </value>
        public TargetFramework Platform { get; set; }

        /// <summary>
        /// if not null contract types to generate are taken from this property
        /// </summary>
        public ContractType[] CustomContractTypesToGenerate { get; set; }

        /// <summary>
        /// Gets or sets the max degree of parallelism [null == use default on parallel for method].
        /// </summary>
        /// <value>
        /// The max degree of parallelism.
        /// </value>
        public int? MaxDegreeOfParallelism { get; set; }

        /// <summary>
        /// Generates the code of the ServiceClients assembly in target directory
        /// </summary>
        /// <param name="outputDir">The output dir.</param>
        /// <exception cref="System.Exception">SilverlightLibsDirectory property must be set</exception>
        public void GenerateServicesClientsCode(string outputDir)
        {
            // Checked before any work, so a missing Silverlight directory fails before any file is
            // written.
            if (Platform == TargetFramework.Silverlight && string.IsNullOrEmpty(SilverlightLibsDirectory))
                throw new Exception("SilverlightLibsDirectory property must be set");

            // A null KnownTypes is treated as empty. Contracts are excluded by matching the
            // interface FullName against this set.
            HashSet<string> knownTypesSet = new HashSet<string>(KnownTypes ?? new string[0]);

            log.LogDebug(null, @"looking for services contracts types");

            var contractsTypes = GetContractsTypes();
            
            // Null entries are dropped along with any contracts already known.
            HashSet<ContractType> contractsTypesToProcess = 
                new HashSet<ContractType>(contractsTypes.Where(t => t != null && !knownTypesSet.Contains(t.InterfaceType.FullName)));

            if( CustomContractTypesToGenerate != null )
                foreach (var customContractType in CustomContractTypesToGenerate)
                {
                    // A custom entry whose interface is already queued is skipped, so the
                    // discovered entry is kept.
                    if (contractsTypesToProcess.Any(x=>x.InterfaceType == customContractType.InterfaceType))
                        continue;

                    if( customContractType.InterfaceType.Assembly != servicesAssembly )
                        throw new Exception(
                            string.Format( "custom contract type '{0}' is not in services assembly '{1}'", customContractType.InterfaceType,
                                          servicesAssembly));

                    contractsTypesToProcess.Add(customContractType);
                }


            log.LogDebug(null, @"getting contracts from types");

            // Maps each queued ContractType to its ContractDescription, passing
            // MaxDegreeOfParallelism through.
            var contracts = GetContracts(contractsTypesToProcess, MaxDegreeOfParallelism);

            var dataTypes = GetDataTypes();

            log.LogDebug(null, @"generating code for datatypes");

            var dataContractGenerator = new DataContractGenerator();
            dataContractGenerator.KnownTypes = KnownTypes ?? new string[0];


            dataContractGenerator.Platform = Platform;

            if (Platform == TargetFramework.Silverlight)
                dataContractGenerator.SilverlightLibsDirectory = SilverlightLibsDirectory;


            string dataTypesCodeFile = Path.Combine(outputDir, "DataTypes.cs");


            log.LogDebug(null, @"generating assembly data types code");

            string[] referencedAssemblies;
            // Besides writing the file, the data contract generator reports referenced assemblies,
            // which are used just below.
            dataContractGenerator.GenerateCode(dataTypes, dataTypesCodeFile, out referencedAssemblies);


            // Union of the configured known types and the reported references; duplicates
            // collapse.
            var knownTypes = new HashSet<string>((KnownTypes ?? new string[0]).Concat(referencedAssemblies));



            // Every Platform value other than DotNet goes to the Silverlight branch.
            if (Platform == TargetFramework.DotNet)
            {
                // No custom references are passed here; the generator only receives outputDir and
                // the known types.
                var dotNetServiceClientGenerator = new DotNetServiceClientGenerator(outputDir, knownTypes.ToArray(), new string[] { });
                log.LogDebug(null, @"generating .net services clients code...");
                dotNetServiceClientGenerator.AddAssemblyContracts(contracts, servicesAssembly);
            }
            else
            {
                // The libs directory passed here makes the generator add SDK references and
                // DotNetTypes known types.
                var silverLightServiceClientGenerator = new SilverLightServiceClientGenerator(
                    outputDir, knownTypes.ToArray(), new string[0], SilverlightLibsDirectory);

                log.LogDebug(null, @"generating silverlight services clients code...");
                silverLightServiceClientGenerator.AddAssemblyContracts(contracts, servicesAssembly);
            }


            
        }






        /// <summary>
        /// Builds descriptions for all interfaces in one call and maps each result back to its
        /// ContractType by interface. ToDictionary throws if two entries share an interface type,
        /// and the indexer throws if a returned type is not among the keys.
        /// </summary>
        private static Dictionary<ContractType, ContractDescription> GetContracts(IEnumerable<ContractType> contractsTypes, int? maxDegreeOfParallelism)
        {
            var type2ContractTypeDict = contractsTypes.ToDictionary(x => x.InterfaceType);
            Dictionary<ContractType, ContractDescription> ret = new Dictionary<ContractType, ContractDescription>();

            var result = ServiceTypeUtility.GetContracts(type2ContractTypeDict.Keys.ToArray(), true, true,maxDegreeOfParallelism);

            foreach (var tuple in result)
            {
                var ctype = type2ContractTypeDict[tuple.Item1];
                ret[ctype] = tuple.Item2;
            }

            return ret;

        }




        /// <summary>
        /// Only the first AutoRegisterServiceAttribute of each service type is read (inherit
        /// false). Types without one, and types whose GetInterfaceFor returns null, are skipped.
        /// </summary>
        private IEnumerable<ContractType> GetContractsTypes()
        {
            log.LogDebug(null, @"looking services types in '{0}'", servicesAssembly);


            var serviceTypes = ServiceTypeUtility.FindAllServiceTypes(servicesAssembly);


            List<ContractType> contractTypes = new List<ContractType>();


            foreach (var serviceType in serviceTypes)
            {
                var registerServiceAttrs = (AutoRegisterServiceAttribute[])
                     serviceType.GetCustomAttributes(typeof(AutoRegisterServiceAttribute), false);



                if (registerServiceAttrs.Length == 0)
                    continue;


                var contractType = registerServiceAttrs[0].GetInterfaceFor(serviceType);
                var name = registerServiceAttrs[0].Name;

                if (contractType != null)
                {
                    log.LogDebug(null, @"adding contract type '{0}'", contractType);
                    contractTypes.Add(new ContractType(contractType, name));
                }


            }



            return contractTypes.ToArray();
        }



        /// <summary>
        /// Returns all enums, plus types marked directly with DataContractAttribute (inherit
        /// false), from the services assembly. Open generic definitions are skipped.
        /// </summary>
        private Type[] GetDataTypes()
        {
            


            log.LogDebug(null, @"looking datatypes in '{0}'", servicesAssembly);


            List<Type> dataTypes = new List<Type>();

            foreach (Type type in servicesAssembly.GetTypes())
            {

                if (type.IsGenericTypeDefinition)
                    continue;


                if (type.IsEnum || type.GetCustomAttributes(typeof(System.Runtime.Serialization.DataContractAttribute), false).Length > 0)
                    dataTypes.Add(type);
            }


            return dataTypes.ToArray();
        }





    }
}
