// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the ConfigurationStorageService
// operation the report wizard calls to store an element registration's attributes. The client reaches the
// implementation registered with ServiceClientFactory (no server here).
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using System;

namespace DecisionsFramework.ServiceLayer.Services.ConfigurationStorage
{
    public partial interface IConfigurationStorageServiceContract
    {
        void Save(AbstractUserContext userContext, ElementRegistration element);
    }

    public partial class ConfigurationStorageServiceClient : ServiceClientBase<IConfigurationStorageServiceContract>
    {
        public void Save(AbstractUserContext userContext, ElementRegistration element)
        {
            Invoke("Save", s => s.Save(userContext, element));
        }
    }
}

