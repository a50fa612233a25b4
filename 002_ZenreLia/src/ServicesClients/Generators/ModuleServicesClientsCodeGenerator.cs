/*
 * Generates client source code for the services and data types found in a set of module service
 * assemblies, targeting either .NET or Silverlight. GenerateFromAssemblies first loads the
 * assemblies and finds each contract interface named by an AutoRegisterServiceAttribute,
 * optionally keeping only interfaces listed in ContractsTypesNames. It then switches on the static
 * DisableDynamicKnownTypes flags of DataPairKnownTypes and BaseActionTypeKnownTypes and builds a
 * known-type list from the referenced client assemblies. Enum and [DataContract] types go to
 * DataContractGenerator for DataTypes.cs, and each assembly's contracts go to the matching client
 * generator with the merged known types. The flags are saved in instance fields beforehand and put
 * back in a finally block.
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
    /// This class can generate the source code for the c#/silverlight classes necessary for calling services in a set of modules services assemblies.
    /// </summary>
    internal class ModuleServicesClientsCodeGenerator
    {
        /// <summary>
        /// Required assembly names, checked non-empty by the constructor; GetKnownTypes always
        /// scans both, appending them after ReferencedClientsAssemblies when they are not already
        /// listed.
        /// </summary>
        private readonly string frontendframeworkdll;
        private readonly string coreServicesClientsDll;

        private Log log = new Log(typeof(ModuleServicesClientsCodeGenerator));

        /// <summary>
        /// Passed as-is to ServiceTypeUtility.GetContracts for every assembly; null is forwarded
        /// unchanged.
        /// </summary>
        public int? MaxDegreeOfParallelism { get; set; }

        public ModuleServicesClientsCodeGenerator(string frontendframeworkdll, string coreServicesClientsDll)
        {
            // Throws for an empty string as well as for null.
            if (string.IsNullOrEmpty(frontendframeworkdll))
                throw new ArgumentNullException(nameof(frontendframeworkdll));

            if (string.IsNullOrEmpty(coreServicesClientsDll))
                throw new ArgumentNullException(nameof(coreServicesClientsDll));

            this.coreServicesClientsDll = coreServicesClientsDll;

            this.frontendframeworkdll = frontendframeworkdll;
        }

        /// <summary>
        /// Required whenever Platform is not DotNet; GetKnownTypes throws if it is missing, after
        /// the dynamic known-types flags are disabled, so the finally block restores them.
        /// </summary>
        public string SilverlightLibsDirectory { get; set; }

        /// <summary>
        /// Any value other than DotNet takes the Silverlight branch in GetKnownTypes and in client
        /// generation.
        /// </summary>
        public TargetFramework Platform { get; set; }

        /// <summary>
        /// When true, ContractsTypesNames must be set, and GenerateFromAssemblies throws before
        /// loading anything if it is null.
        /// </summary>
        public bool FilterByContracts { get; set; } = false;

        /// <summary>
        /// Matched exactly against each contract interface's FullName, for example
        /// "My.Namespace.IFooService", not its short name.
        /// </summary>
        public string[] ContractsTypesNames { get; set; } = null;

        public string[] ReferencedClientsAssemblies { get; set; } = null;

        /// <summary>
        /// Full names of the data types found by the last GenerateFromAssemblies call, or an empty
        /// array before any call. They are stored before DataTypes.cs is generated, so they are set
        /// even if a later step throws.
        /// </summary>
        public string[] ResultingDataTypes
        {
            get
            {
                if (this.resultingDataTypes == null)
                    return new string[0];

                return this.resultingDataTypes;
            }
        }
        
        private string[] resultingDataTypes = null;
        
        /// <summary>
        /// triggers the code generation in the given outputDir from the given assemblies files
        /// </summary>
        /// <param name="outputDir"></param>
        /// <param name="assembliesFiles"></param>
        public void GenerateFromAssemblies(string outputDir, string[] assembliesFiles)
        {
            if (string.IsNullOrEmpty(outputDir))
                throw new ArgumentException(
                    nameof(outputDir) + " cannot be null nor empty", nameof(outputDir));

            if (ArrayUtilities.IsEmpty(assembliesFiles))
                throw new ArgumentException(
                    "at least one assembly file must be specified", nameof(assembliesFiles));

            this.log.LogDebug("looking for services contracts types");
            // Contracts are discovered before the flags are touched, so a failure to load an
            // assembly here leaves the flags as they were.
            Dictionary<Assembly, ContractType[]> contractTypes;
            if (this.FilterByContracts)
            {
                if (this.ContractsTypesNames == null)
                    throw new Exception("ContractsTypesNames property must be set");

                contractTypes = this.GetServicesContractsTypes(assembliesFiles, this.ContractsTypesNames);
            }
            else
                contractTypes = this.GetServicesContractsTypes(assembliesFiles);

            this.log.LogDebug("disabling dynamic known types mechanism");
            // Must come before GetKnownTypes and all generation; the try/finally below puts the
            // previous flag values back on every exit path.
            DisableDynamicKnownTypes();

            try
            {
                string[] listKnownTypes = GetKnownTypes();

                Type[] dataTypes = this.GetDataTypes(assembliesFiles);
                // The HashSet keeps one entry per full name, so two files that define the same
                // type name contribute it once.
                this.resultingDataTypes = new HashSet<string>(
                    from dt in dataTypes select dt.FullName).ToArray();

                this.log.LogDebug("generating code for datatypes");
                DataContractGenerator dataContractGenerator = new DataContractGenerator();
                dataContractGenerator.KnownTypes = listKnownTypes ?? new string[0];
                dataContractGenerator.Platform = this.Platform;
                // The libraries directory is passed to the data-contract generator only for
                // Silverlight.
                if (this.Platform == TargetFramework.Silverlight)
                    dataContractGenerator.SilverlightLibsDirectory = this.SilverlightLibsDirectory;
                
                string outputFileDataTypes = Path.Combine(outputDir, "DataTypes.cs");

                this.log.LogDebug("generating assembly data types code");
                string[] resultingKnownTypes;
                // DataContractGenerator receives every found data type and the DataTypes.cs path
                // under outputDir, and reports further known type names through
                // resultingKnownTypes.
                dataContractGenerator.GenerateCode(dataTypes, outputFileDataTypes, out resultingKnownTypes);

                // Union without duplicates, so the client generators see both the
                // referenced-assembly types and those from DataTypes.cs; for example {A,B} plus
                // {B,C} gives A, B and C.
                if (resultingKnownTypes != null)
                    listKnownTypes = new HashSet<string>(listKnownTypes.Concat(resultingKnownTypes)).ToArray();                
                
                // Each assembly still present in contractTypes gets its own generator, built with
                // the same outputDir and merged known-type list.
                foreach (Assembly asm in contractTypes.Keys)
                {
                    this.log.LogDebug("generating code for contract types in assembly '{0}'", asm);

                    this.log.LogDebug("getting contracts from types");
                    // Maps each ContractType of this assembly to the ContractDescription built for
                    // its interface.
                    Dictionary<ContractType, ContractDescription> contractDescByContractType =
                        GetContracts(contractTypes[asm], this.MaxDegreeOfParallelism);

                    if (this.Platform == TargetFramework.DotNet)
                    {
                        DotNetServiceClientGenerator dotNetServiceClientGenerator = new DotNetServiceClientGenerator(outputDir, listKnownTypes, new string[] { });

                        this.log.LogDebug("generating .net services clients code...");
                        dotNetServiceClientGenerator.AddAssemblyContracts(contractDescByContractType, asm);
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(this.SilverlightLibsDirectory))
                            throw new Exception("SilverlightLibsDirectory property must be set");

                        SilverLightServiceClientGenerator silverlightServiceClientGenerator =
                            new SilverLightServiceClientGenerator(outputDir, listKnownTypes, new string[] { }, this.SilverlightLibsDirectory);

                        this.log.LogDebug("generating silverlight services clients code...");
                        silverlightServiceClientGenerator.AddAssemblyContracts(contractDescByContractType, asm);
                    }
                }
            }
            finally
            {
                this.log.LogDebug("restoring dynamic known types mechanism");
                // Restores the flags to the values saved in DisableDynamicKnownTypes.
                RestoreDynamicKnownTypes();
            }

        }
        
        /// <summary>
        /// triggers the code generation in the given outputDir from the files in the given moduleServicesDir.
        /// It looks for '.dll' files in 'moduleServicesDir'
        /// </summary>
        /// <param name="outputDir"></param>
        /// <param name="moduleServicesDir"></param>
        public void GenerateFromServicesDir(string outputDir, string moduleServicesDir)
        {
            if (string.IsNullOrEmpty(outputDir))
                throw new ArgumentException(
                    nameof(outputDir) + " cannot be null nor empty", nameof(outputDir));

            if (string.IsNullOrEmpty(moduleServicesDir))
                throw new ArgumentException(
                    nameof(moduleServicesDir) + " cannot be null nor empty", nameof(moduleServicesDir));

            // Only .dll files directly inside moduleServicesDir are used, not subdirectories; a
            // directory with no .dll files gives an empty list, which GenerateFromAssemblies
            // rejects.
            GenerateFromAssemblies(outputDir, Directory.GetFiles(moduleServicesDir, "*.dll"));
        }

        /// <summary>
        /// Same data-type scan as the array overload, over the top-level .dll files of a directory.
        /// </summary>
        private Type[] GetDataTypes(string moduleServicesDir)
        {
            return GetDataTypes(Directory.GetFiles(moduleServicesDir, "*.dll"));
        }

        /// <summary>
        /// Collects every enum and every type that carries DataContractAttribute itself, with all
        /// files scanned in array order.
        /// </summary>
        private Type[] GetDataTypes(string[] assembliesFiles)
        {
            List<Type> list = new List<Type>();

            foreach (string asmFile in assembliesFiles)
            {
                log.LogDebug("loading assembly '{0}'", asmFile);

                Assembly asm = Assembly.LoadFile(asmFile);

                if (asm == null)
                {
                    log.LogWarn(string.Format("couldn't load assembly '{0}'", asmFile));
                    continue;
                }

                log.LogDebug("looking datatypes in '{0}'", asm);

                // GetTypes throws ReflectionTypeLoadException if any type in the assembly cannot
                // be loaded, which ends the whole run.
                foreach (Type iType in asm.GetTypes())
                {
                    // Open generic definitions such as Foo<T> are skipped, so they never reach
                    // DataContractGenerator.
                    if (iType.IsGenericTypeDefinition)
                        continue;

                    // With inherit set to false, a type counts only if the attribute is declared
                    // on that type, not merely on a base class.
                    if (iType.IsEnum || iType.GetCustomAttributes(typeof(DataContractAttribute), false).Length > 0)
                    {
                        list.Add(iType);
                    }
                }
            }

            return list.ToArray();
        }
        
        /// <summary>
        /// Builds the known-type list from the client assemblies. The list is
        /// ReferencedClientsAssemblies plus the two required assemblies, added only if an identical
        /// string is not already present. A differently spelled path to the same file is therefore
        /// scanned twice. Two System enum names are then added by hand.
        /// </summary>
        private string[] GetKnownTypes()
        {
            List<string> l = new List<string>();

            List<string> names = new List<string>();
            names.AddRange(this.ReferencedClientsAssemblies ?? new string[0]);
            if (!names.Contains(this.frontendframeworkdll))
                names.Add(this.frontendframeworkdll);
            if (!names.Contains(this.coreServicesClientsDll))
                names.Add(this.coreServicesClientsDll);

            if (this.Platform == TargetFramework.DotNet)
            {
                l.AddRange(AssemblyTypesParser.ParseDotNetAssemblies(names.ToArray()));
            }
            else
            {
                if (string.IsNullOrEmpty(this.SilverlightLibsDirectory))
                    throw new Exception("SilverlightLibsDirectory property must be set");
                
                l.AddRange(AssemblyTypesParser.ParseSLAssemblies(names.ToArray(), this.SilverlightLibsDirectory));
            }

            l.Add("System.DayOfWeek");
            l.Add("System.Data.ParameterDirection");

            return l.ToArray();
        }
        

        /// <summary>
        /// ToDictionary throws on a duplicate interface, which GetServicesContractsTypes prevents.
        /// Each returned tuple is matched back to its ContractType by interface (Item1), and its
        /// description (Item2) is stored. An interface for which no tuple comes back is absent from
        /// the result.
        /// </summary>
        private static Dictionary<ContractType, ContractDescription> GetContracts(IEnumerable<ContractType> contractsTypes, int? maxDegreeOfParallelism)
        {
            Dictionary<Type, ContractType> contratTypeByInterfaceType =
            contractsTypes.ToDictionary(x => x.InterfaceType);

            Dictionary<ContractType, ContractDescription> result = new Dictionary<ContractType, ContractDescription>();
            foreach (var contractTuple in
            ServiceTypeUtility.GetContracts(contratTypeByInterfaceType.Keys.ToArray(), true, true, maxDegreeOfParallelism))
            {
                ContractType contractType = contratTypeByInterfaceType[contractTuple.Item1];
                result[contractType] = contractTuple.Item2;
            }

            return result;
        }

        private Assembly[] GetModuleServicesAssemblies(string moduleServicesDir)
        {
            // Fails with a clear message instead of the DirectoryNotFoundException that
            // Directory.GetFiles would raise.
            if (!Directory.Exists(moduleServicesDir))            
                throw new Exception($"module services directory '{moduleServicesDir}' does not exist");

            return GetModuleServicesAssemblies(Directory.GetFiles(moduleServicesDir, "*.dll"));
        }

        private Assembly[] GetModuleServicesAssemblies(string[] assembliesFiles)
        {
            List<Assembly> result = new List<Assembly>();

            foreach (string asmFile in assembliesFiles)
            {
                this.log.LogDebug($"loading module service assembly '{asmFile}'");

                Assembly loadedAsm = Assembly.LoadFile(asmFile);
                if (loadedAsm == null)
                    throw new Exception($"cannot load module service assembly '{asmFile}'");

                result.Add(loadedAsm);
            }

            return result.ToArray();
        }

        /// <summary>
        /// Returns one entry per loaded assembly, possibly an empty array. A single HashSet spans
        /// all assemblies, so an interface already registered from an earlier file is skipped
        /// later. For example, if A.dll and B.dll both register IFoo, only A's entry lists it, with
        /// A's name.
        /// </summary>
        private Dictionary<Assembly, ContractType[]> GetServicesContractsTypes(string[] assembliesFiles)
        {
            Assembly[] moduleServiceAssemblies = this.GetModuleServicesAssemblies(assembliesFiles);
            HashSet<Type> contractsInterfaces = new HashSet<Type>();

            Dictionary<Assembly, ContractType[]> contractsTypesByAsm = new Dictionary<Assembly, ContractType[]>();

            foreach (Assembly asm in moduleServiceAssemblies)
            {
                List<ContractType> list = new List<ContractType>();
                foreach (Type serviceType in ServiceTypeUtility.FindAllServiceTypes(asm))
                {
                    // A service type can carry several attributes, and each yields its own
                    // contract interface.
                    AutoRegisterServiceAttribute[] atts = (AutoRegisterServiceAttribute[])serviceType.GetCustomAttributes(typeof(AutoRegisterServiceAttribute), false);
                    foreach (AutoRegisterServiceAttribute att in atts)
                    {
                        Type contractInterface = att.GetInterfaceFor(serviceType);
                        string name = att.Name;

                        if (contractsInterfaces.Contains(contractInterface))
                            continue;

                        list.Add(new ContractType(contractInterface, name));

                        contractsInterfaces.Add(contractInterface);
                    }
                }
                contractsTypesByAsm.Add(asm, list.ToArray());
            }

            return contractsTypesByAsm;
        }

        /// <summary>
        /// Narrows the full result to interfaces whose FullName is in contractTypesNames, using
        /// case-sensitive matching. Assemblies left with no contracts are removed, so the
        /// generation loop never visits them.
        /// </summary>
        private Dictionary<Assembly, ContractType[]> GetServicesContractsTypes(string[] assembliesFiles, string[] contractTypesNames)
        {
            Dictionary<Assembly, ContractType[]> result = this.GetServicesContractsTypes(assembliesFiles);

            // Keys are copied to a list first because removing or replacing dictionary entries
            // while enumerating Keys would throw.
            List<Assembly> assemblies = new List<Assembly>(result.Keys);

            while (assemblies.Count > 0) {
                ContractType[] contractTypes = result[assemblies[0]];

                contractTypes = contractTypes.Where(x => contractTypesNames.Contains(x.InterfaceType.FullName)).ToArray();
                if (contractTypes.Count() == 0)
                    result.Remove(assemblies[0]);
                else
                    result[assemblies[0]] = contractTypes;

                assemblies.RemoveAt(0);
            }

            return result;
        }

        /// <summary>
        /// Guards against a second Disable overwriting the saved values with true, which would
        /// leave the flags on after Restore.
        /// </summary>
        private bool disabled = false;
        bool oldDataPair, oldBaseActionType;
        private void DisableDynamicKnownTypes()
        {
            if (this.disabled)
                return;

            // The previous values are saved so Restore returns the caller's settings instead of
            // forcing false; the flags are static and shared by the whole process while generation
            // runs.
            oldDataPair = DataPairKnownTypes.DisableDynamicKnownTypes;
            oldBaseActionType = BaseActionTypeKnownTypes.DisableDynamicKnownTypes;

            DataPairKnownTypes.DisableDynamicKnownTypes = true;
            BaseActionTypeKnownTypes.DisableDynamicKnownTypes = true;

            this.disabled = true;
        }

        private void RestoreDynamicKnownTypes()
        {
            // Does nothing unless DisableDynamicKnownTypes ran, so the finally block is harmless
            // on any path.
            if (!this.disabled)
                return;

            DataPairKnownTypes.DisableDynamicKnownTypes = oldDataPair;
            BaseActionTypeKnownTypes.DisableDynamicKnownTypes = oldBaseActionType;

            this.disabled = false;
        }

    }
}
