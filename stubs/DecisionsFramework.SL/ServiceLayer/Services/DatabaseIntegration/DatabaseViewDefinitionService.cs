// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): contract of the server's
// DatabaseViewDefinitionService (view definitions of a database integration) and its client, which reaches the implementation registered with
// ServiceClientFactory (no server here).
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Utilities;

namespace DecisionsFramework.ServiceLayer.Services.DatabaseIntegration
{
    public partial interface IDatabaseViewDefinitionServiceContract
    {
        DatabaseViewDefinition GetByID(AbstractUserContext userContext, string definitionId);
        bool DoesDBViewExist(AbstractUserContext userContext, string databaseId, string definitionId);
        void AddView(AbstractUserContext userContext, string databaseId, DatabaseViewDefinition view);
        void UpdateView(AbstractUserContext userContext, DatabaseViewDefinition view);
    }

    public partial class DatabaseViewDefinitionServiceClient : ServiceClientBase<IDatabaseViewDefinitionServiceContract>
    {
        public DatabaseViewDefinition GetByID(AbstractUserContext userContext, string definitionId)
        {
            return Invoke("GetByID", s => s.GetByID(userContext, definitionId));
        }

        public bool DoesDBViewExist(AbstractUserContext userContext, string databaseId, string definitionId)
        {
            return Invoke("DoesDBViewExist", s => s.DoesDBViewExist(userContext, databaseId, definitionId));
        }

        public void AddView(AbstractUserContext userContext, string databaseId, DatabaseViewDefinition view)
        {
            Invoke("AddView", s => s.AddView(userContext, databaseId, view));
        }

        public void UpdateView(AbstractUserContext userContext, DatabaseViewDefinition view)
        {
            Invoke("UpdateView", s => s.UpdateView(userContext, view));
        }
    }
}
