/*
 * Holds the settings for building a module, grouped into the module itself, the resources it
 * packages and the client-generation inputs. Properties tagged with OptionProperty are filled from
 * command-line switches by OptionsMapper. The mapper also fills Clients and Resources, because
 * their getters create the object on first read. Array getters substitute an empty array for null,
 * so callers can enumerate without checks. Properties without the attribute, such as
 * OutputDirectory, ModuleName and the framework DLL paths, are not set by the mapper and must be
 * assigned in code.
 */
using System;
using System.Xml.Serialization;

namespace CreateModule
{
    [Serializable]
    public class CreateModuleInfo
    {
        [OptionProperty("-refmodules")]
        public string[] Dependencies
        {
            // Assigning null restores the empty-array result. The getter builds a new empty array
            // on each read, so items written into that array are lost.
            get { return dependencies ?? new string[0]; }
            set { dependencies = value; }
        }
        private string[] dependencies = null;



        /// <summary>
        /// Takes only the first value given after -version.
        /// </summary>
        [OptionProperty("-version")]
        public string Version
        {
            get { return version; }
            set { version = value; }
        }
        private string version = null;


        /// <summary>
        /// A non-numeric switch value makes OptionsMapper set this to null. The value is passed to
        /// the client generator unchanged.
        /// </summary>
        [OptionProperty("-parallel")]
        public int? MaxDegreeOfParallelism
        {
            get { return maxDegreeOfParallelism; }
            set { maxDegreeOfParallelism = value; }
        }
        private int? maxDegreeOfParallelism = null;




        /// <summary>
        /// Created lazily because OptionsMapper only descends into non-null class values; an unset
        /// field would keep the client switches from being mapped.
        /// </summary>
        public ModuleClientGenerationInfo Clients
        {
            get 
            {
                if (clients == null)
                    clients = new ModuleClientGenerationInfo();

                return clients; 
            }
            set { clients = value; }
        }
        private ModuleClientGenerationInfo clients = null;


        public ModuleResources Resources
        {
            get 
            {
                if (resources == null)
                    resources = new ModuleResources();

                return resources; 
            }
            set { resources = value; }
        }
        private ModuleResources resources;


        public string OutputDirectory 
        { 
            get { return outputDirectory; } 
            set { outputDirectory = value; } 
        }
        private string outputDirectory;


        public string ModuleName 
        { 
            get { return moduleName; } 
            set { moduleName = value; } 
        }
        private string moduleName;




        /// <summary>
        /// Unlike Dependencies, this has no attribute and no null substitute, so it reads null
        /// until assigned.
        /// </summary>
        public string[] DependsOn
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Lists the files the module packages, each bound to its own switch. Every list getter returns
    /// an empty array when unset.
    /// </summary>
    [Serializable]
    public class ModuleResources
    {
        [OptionProperty("-services")]
        public string[] ServicesDlls
        {
            get { return servicesDlls ?? new string[0]; }
            set { servicesDlls = value; }
        }
        private string[] servicesDlls = null;


        [OptionProperty("-clilibs")]
        public string[] CliDlls
        {
            get { return cliDlls ?? new string[0]; }
            set { cliDlls = value; }
        }
        private string[] cliDlls = null;




        [OptionProperty("-weblibs")]
        public string[] WebDlls
        {
            get { return webDlls ?? new string[0]; }
            set { webDlls = value; }
        }
        private string[] webDlls = null;


        [OptionProperty("-webpages")]
        public string[] WebPages
        {
            get { return webPages ?? new string[0]; }
            set { webPages = value; }
        }
        private string[] webPages = null;



        [OptionProperty("-mvclibs")]
        public string[] MvcDlls
        {
            get { return mvcDlls ?? new string[0]; }
            set { mvcDlls = value; }
        }
        private string[] mvcDlls = null;



        [OptionProperty("-mvcviews")]
        public string[] MvcViews
        {
            get { return mvcViews ?? new string[0]; }
            set { mvcViews = value; }
        }
        private string[] mvcViews = null;



        [OptionProperty("-sllibs")]
        public string[] SilverlightDlls
        {
            get { return silverlightDlls ?? new string[0]; }
            set { silverlightDlls = value; }
        }
        private string[] silverlightDlls = null;



        [OptionProperty("-compslibs")]
        public string[] ComponentsDlls
        {
            get { return componentsDlls ?? new string[0]; }
            set { componentsDlls = value; }
        }
        private string[] componentsDlls = null;

        /// <summary>
        /// XmlSerializer writes this as an XML attribute. As a bool, it is never set by
        /// OptionsMapper.
        /// </summary>
        [XmlAttribute]
        public bool NoComponents { get; set; }

        [OptionProperty("-agentlibs")]
        public string[] AgentDlls
        {
            get { return agentDlls ?? new string[0]; }
            set { agentDlls = value; }
        }
        private string[] agentDlls = null;


        [OptionProperty("-scripts")]
        public string[] InstallScript
        {
            get { return installScript ?? new string[0]; }
            set { installScript = value; }
        }
        private string[] installScript = null;


        [OptionProperty("-objects")]
        public string[] ObjectsToImport
        {
            get { return objectsToImport ?? new string[0]; }
            set { objectsToImport = value; }
        }
        private string[] objectsToImport = null;



        [OptionProperty("-mssql")]
        public string[] MsSqlScript
        {
            get { return msSqlScript ?? new string[0]; }
            set { msSqlScript = value; }
        }
        private string[] msSqlScript = null;

        [OptionProperty("-azure")]
        public string[] AzureScript
        {
            get { return azureScript ?? new string[0]; }
            set { azureScript = value; }
        }
        private string[] azureScript = null;


        [OptionProperty("-mysql")]
        public string[] MySqlScript
        {
            get { return mySqlScript ?? new string[0]; }
            set { mySqlScript = value; }
        }
        private string[] mySqlScript = null;

        [OptionProperty("-oracle")]
        public string[] OracleScript
        {
            get { return oracleScript ?? new string[0]; }
            set { oracleScript = value; }
        }
        private string[] oracleScript = null;
    }


    /// <summary>
    /// Paths the client generators need. The single DLL paths and the Silverlight SDK path are
    /// plain strings with no switch, while the three reference lists come from switches. References
    /// is read by both the .NET and Silverlight generators; SLReferences and NetReferences are each
    /// read only by their own platform.
    /// </summary>
    [Serializable]
    public class ModuleClientGenerationInfo
    {
        public string DotNetFrontendFrameworkDll { get; set; }
        public string SLFrontendFrameworkDll { get; set; }

        public string DotNetCoreDll { get; set; }
        public string SLCoreDll { get; set; }

        public string SilverLightDlls { get; set; }
        public string SilverLightsSDKAssembliesPath { get; set; }


        [OptionProperty("-reference")]
        public string[] References
        {
            get { return references ?? new string[0]; }
            set { references = value; }
        }
        string[] references = null;


        [OptionProperty("-slreference")]
        public string[] SLReferences
        {
            get { return slreferences ?? new string[0]; }
            set { slreferences = value; }
        }
        string[] slreferences = null;



        [OptionProperty("-netreference")]
        public string[] NetReferences
        {
            get { return netreferences ?? new string[0]; }
            set { netreferences = value; }
        }
        string[] netreferences = null;
    }

}
