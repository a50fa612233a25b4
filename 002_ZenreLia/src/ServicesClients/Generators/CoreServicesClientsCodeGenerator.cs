/*
 * Configures a ServicesClientsCodeGenerator for the assembly that defines IFolderService and runs
 * it into an output directory. Before generation it collects known type names from the frontend
 * framework dll and passes them on as KnownTypes, together with the custom contracts in
 * CUSTOM_CONTRACT_TYPES. While generation runs, the DisableDynamicKnownTypes switches of
 * DataPairKnownTypes and BaseActionTypeKnownTypes are set to true. They are put back to their
 * earlier values afterwards, even when generation throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DecisionsFramework;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.Utilities;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.Utilities.AssemblyParser;
using DecisionsFramework.ServiceLayer.Services.ServiceManagement;
using System.ServiceModel.Description;


namespace ZenreLia.ServicesClients.Generators
{
    internal class CoreServicesClientsCodeGenerator
    {
        private readonly ContractType[] CUSTOM_CONTRACT_TYPES = 
            new ContractType[] {new ContractType
                (
                    // inteface type
                    typeof(IServiceInstaller),  // because IServiceInstaller is an internal interface, therefore skipped by ServicesClientsCodeGenerator

                    // service name
                    "ServiceInstaller"      // the service name
                )
            };


        /// <summary>
        /// Handed through to ServicesClientsCodeGenerator unchanged.
        /// </summary>
        public int? MaxDegreeOfParallelism { get; set; }


        private Log log = new Log(typeof(CoreServicesClientsCodeGenerator));

        private readonly string frontendFrameworkDll;


        public CoreServicesClientsCodeGenerator(string frontendFrameworkDll)
        { 
            this.frontendFrameworkDll = frontendFrameworkDll;
        }

        public string SilverlightLibsDirectory { get; set; }
        public TargetFramework Platform { get; set; }

        public void GenerateServicesClientsCode(string outputDir)
        {
            // Checked first, because the Silverlight branch of GetFrontendFrameworkDllKnownTypes
            // parses the dll against that directory.
            if(this.Platform == TargetFramework.Silverlight && String.IsNullOrEmpty(this.SilverlightLibsDirectory))
                throw new Exception("SilverlightLibsDirectory property must be set");

            ServicesClientsCodeGenerator servicesClientsCodeGenerator = new ServicesClientsCodeGenerator(typeof(IFolderService).Assembly);
            servicesClientsCodeGenerator.Platform = this.Platform;
            servicesClientsCodeGenerator.SilverlightLibsDirectory = this.SilverlightLibsDirectory;
            servicesClientsCodeGenerator.CustomContractTypesToGenerate = CUSTOM_CONTRACT_TYPES;
            servicesClientsCodeGenerator.MaxDegreeOfParallelism = this.MaxDegreeOfParallelism;

            log.LogDebug(null, "getting frontend framework types");
            // Parsed before the switches are changed, so parsing runs with the dynamic known type
            // settings as the caller left them.
            servicesClientsCodeGenerator.KnownTypes = this.GetFrontendFrameworkDllKnownTypes();

            log.LogDebug(null, "disabling dynamic known types mechanism");
            // Disabling happens outside the try block, so the finally clause restores only after
            // the old values have been saved.
            this.DisableDynamicKnownTypes();
            try
            {
                log.LogDebug(null, "generating core services clients code");
                servicesClientsCodeGenerator.GenerateServicesClientsCode(outputDir);
            }
            finally
            {
                log.LogDebug(null, "restoring dynamic known types mechanism");
                this.RestoreDynamicKnownTypes();
            }
        }




        private string[] GetFrontendFrameworkDllKnownTypes()
        {
            List<string> newKnownTypes = new List<string>();

            log.LogDebug(null, "parsing frontend framework dll");

            // The .NET list also gets System.Data.ParameterDirection; System.DayOfWeek below is
            // added on both platforms.
            if (this.Platform == TargetFramework.DotNet)
            {
                newKnownTypes.AddRange(AssemblyTypesParser.ParseDotNetAssemblyFile(this.frontendFrameworkDll));
                newKnownTypes.Add("System.Data.ParameterDirection");
            }
            else
            {
                newKnownTypes.AddRange(AssemblyTypesParser.ParseSLAssemblyFile(this.frontendFrameworkDll, this.SilverlightLibsDirectory));
            }

            newKnownTypes.Add("System.DayOfWeek");

            return newKnownTypes.ToArray();
        }


        /// <summary>
        /// Guards the two methods below: a second Disable does not overwrite the saved values, and
        /// Restore without a prior Disable leaves the switches untouched.
        /// </summary>
        private bool disabled = false;
        private bool oldDataPair, oldBaseActionType;
        private void DisableDynamicKnownTypes()
        {
            if (this.disabled)
                return;
            // The previous values are kept so that Restore returns the switches to what they were,
            // not simply to false.
            this.oldDataPair = DataPairKnownTypes.DisableDynamicKnownTypes;
            this.oldBaseActionType = BaseActionTypeKnownTypes.DisableDynamicKnownTypes;
            // These are set on the types themselves rather than on an instance, so anything
            // reading them during generation sees them disabled.
            DataPairKnownTypes.DisableDynamicKnownTypes = true;
            BaseActionTypeKnownTypes.DisableDynamicKnownTypes = true;
            this.disabled = true;
        }

        private void RestoreDynamicKnownTypes()
        {
            if (!this.disabled)
                return;
            DataPairKnownTypes.DisableDynamicKnownTypes = this.oldDataPair;
            BaseActionTypeKnownTypes.DisableDynamicKnownTypes = this.oldBaseActionType;
            this.disabled = false;
        }
    }
}
