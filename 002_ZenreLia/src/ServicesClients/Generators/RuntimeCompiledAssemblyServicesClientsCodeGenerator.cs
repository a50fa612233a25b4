/*
 * Generates client source code for the services and data types defined in a single
 * runtime-compiled assembly, for .NET or Silverlight. GenerateCode takes every contract interface
 * named by an AutoRegisterServiceAttribute in that assembly, then switches on the static
 * DisableDynamicKnownTypes flags of DataPairKnownTypes and BaseActionTypeKnownTypes. Known types
 * come from the modules services client assemblies plus the two required assemblies. The
 * assembly's enum and [DataContract] types go to DataContractGenerator for DataTypes.cs, and the
 * contracts go to one client generator with the merged known types. The previous flag values are
 * kept in instance fields and restored in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework;
using DecisionsFramework.Utilities;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.Utilities.AssemblyParser;

using System.ServiceModel.Description;
using System.IO;
using System.ServiceModel;
using System.Runtime.Serialization;
using System.Reflection;
using System.ServiceModel.Syndication;

namespace ZenreLia.ServicesClients.Generators
{
    /// <summary>
    /// This class can generate the source code for the c#/silverlight classes necessary for calling
    /// services in a set of modules services assemblies and datatypes used by the services/entities 
    /// all in runtime compiled assembly.
    /// </summary>
    internal class RuntimeCompiledAssemblyServicesClientsCodeGenerator
    {
        /// <summary>
        /// Always included in the known-type scan; the constructor requires it to be non-empty.
        /// </summary>
        private readonly string frontendframeworkdll;
        private readonly string coreServicesClientsDll;
        /// <summary>
        /// Client assemblies scanned for known types ahead of the two required ones; a null
        /// constructor argument becomes an empty array.
        /// </summary>
        private readonly string[] modulesServicesClientsDlls;
        /// <summary>
        /// The only source of data types and contracts, also handed to the client generator as the
        /// assembly that owns every contract.
        /// </summary>
        private readonly Assembly runtimeCompiledAssembly;

        private Log log = new Log(typeof(RuntimeCompiledAssemblyServicesClientsCodeGenerator));

        /// <summary>
        /// Passed as-is to ServiceTypeUtility.GetContracts; null is forwarded unchanged.
        /// </summary>
        public int? MaxDegreeOfParallelism { get; set; }

        /// <summary>
        /// The assembly and the two names are required, and empty strings are rejected like null;
        /// modulesServicesClientsDlls may be null.
        /// </summary>
        public RuntimeCompiledAssemblyServicesClientsCodeGenerator(
            Assembly runtimeCompiledAssembly,
            string frontendframeworkdll,
            string coreServicesClientsDll,
            string[] modulesServicesClientsDlls)
        {
            if (string.IsNullOrEmpty(frontendframeworkdll))
                throw new ArgumentNullException(nameof(frontendframeworkdll));

            if (string.IsNullOrEmpty(coreServicesClientsDll))
                throw new ArgumentNullException(nameof(coreServicesClientsDll));

            if (runtimeCompiledAssembly == null)
                throw new ArgumentNullException(nameof(runtimeCompiledAssembly));

            this.runtimeCompiledAssembly = runtimeCompiledAssembly;
            this.coreServicesClientsDll = coreServicesClientsDll;
            this.frontendframeworkdll = frontendframeworkdll;
            this.modulesServicesClientsDlls = modulesServicesClientsDlls ?? new string[0];
        }

        /// <summary>
        /// Required when Platform is not DotNet; GetKnownTypes throws if it is missing, inside the
        /// try, so the flags are still restored.
        /// </summary>
        public string SilverlightLibsDirectory { get; set; }

        public TargetFramework Platform { get; set; }


        /// <summary>
        /// Runs the whole pipeline. Contracts are found first, then data types are generated, and
        /// then client code is generated, all into outputDir. Known types from data generation are
        /// merged in before the client generator is built.
        /// </summary>
        public void GenerateCode(string outputDir)
        {
            if (String.IsNullOrEmpty(outputDir))
                throw new ArgumentException(
                    nameof(outputDir) + " cannot be null nor empty", nameof(outputDir));

            this.log.LogDebug("looking for services contracts types");
            // Duplicates are not removed here; GetContracts keeps the first contract found for
            // each interface.
            ContractType[] contractTypes = this.GetServicesContractsTypes();

            this.log.LogDebug("disabling dynamic known types mechanism");
            // Must precede GetKnownTypes and both generators; the finally block below restores the
            // saved values.
            DisableDynamicKnownTypes();

            try
            {
                // Guards against a null result from the assembly parser.
                string[] listKnownTypes = GetKnownTypes() ?? new string[0];
                Type[] dataTypes = this.GetDataTypes();

                this.log.LogDebug("generating code for datatypes");
                DataContractGenerator dataContractGenerator = new DataContractGenerator();
                dataContractGenerator.KnownTypes = listKnownTypes ?? new string[0];
                dataContractGenerator.Platform = this.Platform;
                if (this.Platform == TargetFramework.Silverlight)
                    dataContractGenerator.SilverlightLibsDirectory = this.SilverlightLibsDirectory;

                string outputFileDataTypes = Path.Combine(outputDir, "DataTypes.cs");

                this.log.LogDebug("generating assembly data types code");
                string[] resultingKnownTypes;
                // The generator receives the assembly's data types and the DataTypes.cs path, and
                // reports extra known type names through resultingKnownTypes.
                dataContractGenerator.GenerateCode(dataTypes, outputFileDataTypes, out resultingKnownTypes);

                if (resultingKnownTypes != null)
                    listKnownTypes = new HashSet<string>(listKnownTypes.Concat(resultingKnownTypes)).ToArray();

                this.log.LogDebug("getting contracts from types");
                // Contract descriptions are built inside the try, so a failure here also restores
                // the flags.
                Dictionary<ContractType, ContractDescription> contractDescByContractType =
                    GetContracts(contractTypes, MaxDegreeOfParallelism);

                if (this.Platform == TargetFramework.DotNet)
                {
                    DotNetServiceClientGenerator dotNetServiceClientGenerator = new DotNetServiceClientGenerator(outputDir, listKnownTypes, new string[] { });

                    this.log.LogDebug("generating .net services clients code...");

                    dotNetServiceClientGenerator.AddAssemblyContracts(contractDescByContractType, runtimeCompiledAssembly);
                }
                else
                {
                    if (string.IsNullOrEmpty(this.SilverlightLibsDirectory))
                        throw new Exception("SilverlightLibsDirectory property must be set");

                    SilverLightServiceClientGenerator silverlightServiceClientGenerator =
                        new SilverLightServiceClientGenerator(outputDir, listKnownTypes, new string[] { }, this.SilverlightLibsDirectory);

                    this.log.LogDebug("generating silverlight services clients code...");
                    silverlightServiceClientGenerator.AddAssemblyContracts(contractDescByContractType, runtimeCompiledAssembly);
                }
            }
            finally
            {
                this.log.LogDebug("restoring dynamic known types mechanism");
                RestoreDynamicKnownTypes();
            }

        }

        /// <summary>
        /// Picks every enum and every type that declares DataContractAttribute itself from the
        /// runtime-compiled assembly, skipping open generic definitions such as Foo&lt;T&gt;.
        /// </summary>
        private Type[] GetDataTypes()
        {
            List<Type> list = new List<Type>();

            if (this.runtimeCompiledAssembly == null)
            {
                throw new Exception("runtimeCompiledAssembly cannot be null");
            }

            log.LogDebug("looking datatypes in '{0}'", this.runtimeCompiledAssembly);
            // GetTypes throws ReflectionTypeLoadException if any type cannot be loaded, which ends
            // the run.
            foreach (Type iType in this.runtimeCompiledAssembly.GetTypes())
            {
                if (iType.IsGenericTypeDefinition)
                    continue;

                if (iType.IsEnum || iType.GetCustomAttributes(typeof(DataContractAttribute), false).Length > 0)
                {
                    list.Add(iType);
                }
            }

            return list.ToArray();            
        }

        /// <summary>
        /// Scans modulesServicesClientsDlls plus the two required assemblies, added only when an
        /// identical string is missing. The parser's result is returned as-is, with no hand-added
        /// entries.
        /// </summary>
        private string[] GetKnownTypes()
        {
            List<string> names = new List<string>();
            names.AddRange(this.modulesServicesClientsDlls ?? new string[0]);
            if (!names.Contains(this.frontendframeworkdll))
                names.Add(this.frontendframeworkdll);
            if (!names.Contains(this.coreServicesClientsDll))
                names.Add(this.coreServicesClientsDll);

            if (this.Platform == TargetFramework.DotNet)
            {
                return AssemblyTypesParser.ParseDotNetAssemblies(names.ToArray());
            }
            else
            {
                if (string.IsNullOrEmpty(this.SilverlightLibsDirectory))
                    throw new Exception("SilverlightLibsDirectory property must be set");

                return AssemblyTypesParser.ParseSLAssemblies(names.ToArray(), this.SilverlightLibsDirectory);
            }
        }

        /// <summary>
        /// Grouping by interface before ToDictionary avoids the duplicate-key exception
        /// ToDictionary would throw. For example, ContractTypes (IFoo,"a") and (IFoo,"b") leave
        /// only (IFoo,"a"), which receives IFoo's description.
        /// </summary>
        private static Dictionary<ContractType, ContractDescription> GetContracts(
            IEnumerable<ContractType> contractsTypes, int? maxDegreeOfParallelism)
        {
            Dictionary<Type, ContractType> contratTypeByInterfaceType =
            contractsTypes.GroupBy(x => x.InterfaceType).ToDictionary(g => g.Key, g => g.First());

            Dictionary<ContractType, ContractDescription> result = new Dictionary<ContractType, ContractDescription>();
            foreach (var contractTuple in
            ServiceTypeUtility.GetContracts(contratTypeByInterfaceType.Keys.ToArray(), true, true, maxDegreeOfParallelism))
            {
                ContractType contractType = contratTypeByInterfaceType[contractTuple.Item1];
                result[contractType] = contractTuple.Item2;
            }

            return result;
        }


        /// <summary>
        /// Returns one ContractType per AutoRegisterServiceAttribute on each service type, with no
        /// filtering or de-duplication, so one interface can appear more than once.
        /// </summary>
        private ContractType[] GetServicesContractsTypes()
        {
            List<ContractType> list = new List<ContractType>();
            foreach (Type serviceType in ServiceTypeUtility.FindAllServiceTypes(this.runtimeCompiledAssembly))
            {
                AutoRegisterServiceAttribute[] atts = (AutoRegisterServiceAttribute[])serviceType.GetCustomAttributes(typeof(AutoRegisterServiceAttribute), false);
                foreach (AutoRegisterServiceAttribute att in atts)
                {
                    Type contractInterface = att.GetInterfaceFor(serviceType);
                    string name = att.Name;
                    list.Add(new ContractType(contractInterface, name));
                }
            }

            return list.ToArray();
        }

        /// <summary>
        /// Prevents a repeated Disable from overwriting the saved values with true, which would
        /// leave the flags on after Restore.
        /// </summary>
        bool disabled = false;
        bool oldDataPair, oldBaseActionType;
        private void DisableDynamicKnownTypes()
        {
            if (this.disabled)
                return;

            // Saves the current static values so Restore returns the caller's settings rather than
            // forcing false.
            oldDataPair = DataPairKnownTypes.DisableDynamicKnownTypes;
            oldBaseActionType = BaseActionTypeKnownTypes.DisableDynamicKnownTypes;

            DataPairKnownTypes.DisableDynamicKnownTypes = true;
            BaseActionTypeKnownTypes.DisableDynamicKnownTypes = true;

            this.disabled = true;
        }

        private void RestoreDynamicKnownTypes()
        {
            // Does nothing unless DisableDynamicKnownTypes ran first.
            if (!this.disabled)
                return;

            DataPairKnownTypes.DisableDynamicKnownTypes = oldDataPair;
            BaseActionTypeKnownTypes.DisableDynamicKnownTypes = oldBaseActionType;

            this.disabled = false;
        }

    }
}
