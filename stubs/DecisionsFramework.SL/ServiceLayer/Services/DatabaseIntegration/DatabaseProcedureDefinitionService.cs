// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): contract of the server's
// DatabaseProcedureDefinitionService (stored procedure definitions edited through a context) and its client, which reaches the implementation registered with
// ServiceClientFactory (no server here).
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Utilities;

namespace DecisionsFramework.ServiceLayer.Services.DatabaseIntegration
{
    public partial interface IDatabaseProcedureDefinitionServiceContract
    {
        void SaveProcedureByContext(AbstractUserContext userContext, string contextId);
    }

    public partial class DatabaseProcedureDefinitionServiceClient : ServiceClientBase<IDatabaseProcedureDefinitionServiceContract>
    {
        public void SaveProcedureByContext(AbstractUserContext userContext, string contextId)
        {
            Invoke("SaveProcedureByContext", s => s.SaveProcedureByContext(userContext, contextId));
        }
    }
}
