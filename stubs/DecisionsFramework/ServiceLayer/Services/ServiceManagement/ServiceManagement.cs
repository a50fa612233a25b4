// Stand-in for the outside framework's service registry types (DecisionsFramework.ServiceLayer.Services.ServiceManagement).
using System;
using System.ServiceModel;

namespace DecisionsFramework.ServiceLayer.Services.ServiceManagement
{
    /// <summary>A stored record of a hosted service.</summary>
    public class ServiceRegistration
    {
        public string ServiceName { get; set; }
        public string ServiceInterfaceName { get; set; }
        public DateTime ModifiedDate { get; set; }
    }

    /// <summary>Installs services at run time; its client is generated with the core clients.</summary>
    [ServiceContract]
    public interface IServiceInstaller
    {
    }

    public enum ComponentType
    {
        FormComponent,
        SilverPart
    }

    /// <summary>One client component listed in a module's Components.xml.</summary>
    [Serializable]
    public class SilverComponent
    {
        public string Name { get; set; }
        public string Category { get; set; }
        public string ClassName { get; set; }
        public ComponentType Type { get; set; }
    }
}
