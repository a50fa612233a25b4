// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): contract of the server's
// ContextProviderService (the operations the client calls) and its client, which reaches the implementation registered
// with ServiceClientFactory (no server here).
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Utilities;
using System;

namespace DecisionsFramework.Design.Properties
{
    public interface IContextProviderServiceContract
    {
        string RegisterEditor(AbstractUserContext userContext, string contextId);
    }

    public class ContextProviderServiceClient : ServiceClientBase<IContextProviderServiceContract>
    {
        public string RegisterEditor(AbstractUserContext userContext, string contextId)
        {
            return Invoke("RegisterEditor", s => s.RegisterEditor(userContext, contextId));
        }
    }
}
