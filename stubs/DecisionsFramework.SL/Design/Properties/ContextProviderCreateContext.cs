// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the ContextProviderService operation
// that opens a new editing context on an entity (called by part 013's Page); it reaches the implementation registered
// with ServiceClientFactory, like the other operations of this client.
using DecisionsFramework.ServiceLayer.Utilities;

namespace DecisionsFramework.Design.Properties
{
    public partial interface IContextProviderServiceContract
    {
        string CreateContext(AbstractUserContext userContext, string entityId);
    }

    public partial class ContextProviderServiceClient
    {
        public string CreateContext(AbstractUserContext userContext, string entityId)
        {
            return Invoke("CreateContext", s => s.CreateContext(userContext, entityId));
        }
    }
}
