// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): contract of the server's
// DatabaseTableDefinitionService (table definitions of a database integration) and its client, which reaches the implementation registered with
// ServiceClientFactory (no server here).
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Utilities;

namespace DecisionsFramework.ServiceLayer.Services.DatabaseIntegration
{
    public partial interface IDatabaseTableDefinitionServiceContract
    {
        DatabaseTableDefinition GetByID(AbstractUserContext userContext, string definitionId);
        bool DoesDBTableExist(AbstractUserContext userContext, string databaseId, string definitionId);
        void AddTable(AbstractUserContext userContext, string databaseId, DatabaseTableDefinition table);
        void UpdateTable(AbstractUserContext userContext, DatabaseTableDefinition table);
    }

    public partial class DatabaseTableDefinitionServiceClient : ServiceClientBase<IDatabaseTableDefinitionServiceContract>
    {
        public DatabaseTableDefinition GetByID(AbstractUserContext userContext, string definitionId)
        {
            return Invoke("GetByID", s => s.GetByID(userContext, definitionId));
        }

        public bool DoesDBTableExist(AbstractUserContext userContext, string databaseId, string definitionId)
        {
            return Invoke("DoesDBTableExist", s => s.DoesDBTableExist(userContext, databaseId, definitionId));
        }

        public void AddTable(AbstractUserContext userContext, string databaseId, DatabaseTableDefinition table)
        {
            Invoke("AddTable", s => s.AddTable(userContext, databaseId, table));
        }

        public void UpdateTable(AbstractUserContext userContext, DatabaseTableDefinition table)
        {
            Invoke("UpdateTable", s => s.UpdateTable(userContext, table));
        }
    }
}
