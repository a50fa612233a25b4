// Stand-in for the outside framework's server settings (DecisionsFramework.ServiceLayer.Settings):
// one settable instance per process, with plain defaults. Hosts point ports and paths at this machine.
using System;
using System.IO;

namespace DecisionsFramework.ServiceLayer
{
    public enum ServerType
    {
        Standard,
        Dedicated
    }

    public class Settings
    {
        private static Settings settings = new Settings();
        private static InstanceSettings instanceSettings = new InstanceSettings();

        public static Settings GetSettings() { return settings; }

        public static InstanceSettings InstanceSettings
        {
            get { return instanceSettings; }
            set { instanceSettings = value ?? new InstanceSettings(); }
        }

        internal static string DataDirectory
        {
            get { return Path.Combine(Path.GetTempPath(), "DecisionsFramework"); }
        }

        public ServerType ServerType { get; set; } = ServerType.Standard;
        public string ServerName { get; set; } = Environment.MachineName;
        public int HttpEndPointPort { get; set; } = 8080;
        public int HttpsEndPointPort { get; set; } = 8443;
        public int GetHttpEndPointPort() { return HttpEndPointPort; }
        public int GetHttpsEndPointPort() { return HttpsEndPointPort; }

        public bool UseClientFastCall { get; set; }
        public bool UseGPUAcceleration { get; set; }
        public bool ShowUnhandledExceptionDialog { get; set; }
        public long ClientStorageQuota { get; set; }
        public string DefaultAccountEmailAddress { get; set; }
        public string PasswordHandlerTypeName { get; set; }

        public bool UseCustomBehaviors { get; set; }
        public bool UseTimeZoneTranslation { get; set; }
        public bool EnableCommunicationCompression { get; set; }
        public int MinBytesToCompress { get; set; } = 1024;

        public bool GenerateServiceClientsAssemblyDebugInfo { get; set; }
        public string ServiceClientDLLLocation { get; set; } = Path.Combine(DataDirectory, "ServiceClients");
        public string DotNetFrameworkDll { get; set; }
        public string SlFrameworkDll { get; set; }
        public string SilverlightSDKAssembliesLocation { get; set; }
    }

    public class InstanceSettings
    {
        public string VirtualDirectory { get; set; } = "decisions";
        public string ServiceClientCode { get; set; } = Path.Combine(Settings.DataDirectory, "ServiceClientCode");
        public string ServiceClientCodeSL { get; set; } = Path.Combine(Settings.DataDirectory, "ServiceClientCodeSL");
    }
}
