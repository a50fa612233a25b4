// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): contract of the server's
// DatabaseService (database integrations: connection tests, reading the tables, views and procedures of a database, creating its definitions; long reads run as requests polled by id) and its client, which reaches the implementation registered with
// ServiceClientFactory (no server here).
using System.Collections.Generic;
using DecisionsFramework.Data.DataTypes;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Utilities;

namespace DecisionsFramework.ServiceLayer.Services.DatabaseIntegration
{
    public partial interface IDatabaseServiceContract
    {
        Dictionary<DataBaseTypeEnum, string> GetDatabaseTypeNames();
        string[] GetConnectionStringTemplates(DataBaseTypeEnum databaseType);
        string StartTestConnection(AbstractUserContext userContext, DataBaseTypeEnum databaseType, string connectionString, string agentId, bool useCurrentDatabase);
        RequestStatus GetRequestStatus(AbstractUserContext userContext, string requestId);
        string GetRequestError(AbstractUserContext userContext, string requestId);
        bool ExistsDatabaseByName(AbstractUserContext userContext, string databaseName);
        string CreateDatabaseData(AbstractUserContext userContext, DataBaseTypeEnum databaseType, string connectionString, string databaseName, string agentId, bool useCurrentDatabase, string flowId);
        string StartGetAllTableDefinitions(AbstractUserContext userContext, DataBaseTypeEnum databaseType, string connectionString, string agentId, bool useCurrentDatabase, string flowId);
        DatabaseTableDefinition[] GetGetAllTableDefinitionsResult(AbstractUserContext userContext, string requestId);
        string StartGetAllViewDefinitions(AbstractUserContext userContext, DataBaseTypeEnum databaseType, string connectionString, string agentId, bool useCurrentDatabase, string flowId);
        DatabaseViewDefinition[] GetGetAllViewDefinitionsResult(AbstractUserContext userContext, string requestId);
        string StartGetAllProcedureDefinitions(AbstractUserContext userContext, DataBaseTypeEnum databaseType, string connectionString, string agentId, bool useCurrentDatabase, string flowId);
        DatabaseStoredProcedureDefinition[] GetGetAllProcedureDefinitionsResult(AbstractUserContext userContext, string requestId);
        string StartGetAllTableInfo(AbstractUserContext userContext, string databaseId);
        DBTableInfo[] GetGetAllTableInfoResult(AbstractUserContext userContext, string requestId);
        string StartGetAllViewInfo(AbstractUserContext userContext, string databaseId);
        DBTableInfo[] GetGetAllViewInfoResult(AbstractUserContext userContext, string requestId);
        BaseDatabaseTableDefinition GetDatabaseObjectDefinition(AbstractUserContext userContext, string databaseId, string schemaName, string objectName);
        void AddTables(AbstractUserContext userContext, string databaseId, DatabaseTableDefinition[] tables);
        void AddViews(AbstractUserContext userContext, string databaseId, DatabaseViewDefinition[] views);
        void AddProcedures(AbstractUserContext userContext, string databaseId, DatabaseStoredProcedureDefinition[] procedures);
    }

    public partial class DatabaseServiceClient : ServiceClientBase<IDatabaseServiceContract>
    {
        public Dictionary<DataBaseTypeEnum, string> GetDatabaseTypeNames()
        {
            return Invoke("GetDatabaseTypeNames", s => s.GetDatabaseTypeNames());
        }

        public string[] GetConnectionStringTemplates(DataBaseTypeEnum databaseType)
        {
            return Invoke("GetConnectionStringTemplates", s => s.GetConnectionStringTemplates(databaseType));
        }

        public string StartTestConnection(AbstractUserContext userContext, DataBaseTypeEnum databaseType, string connectionString, string agentId, bool useCurrentDatabase)
        {
            return Invoke("StartTestConnection", s => s.StartTestConnection(userContext, databaseType, connectionString, agentId, useCurrentDatabase));
        }

        public RequestStatus GetRequestStatus(AbstractUserContext userContext, string requestId)
        {
            return Invoke("GetRequestStatus", s => s.GetRequestStatus(userContext, requestId));
        }

        public string GetRequestError(AbstractUserContext userContext, string requestId)
        {
            return Invoke("GetRequestError", s => s.GetRequestError(userContext, requestId));
        }

        public bool ExistsDatabaseByName(AbstractUserContext userContext, string databaseName)
        {
            return Invoke("ExistsDatabaseByName", s => s.ExistsDatabaseByName(userContext, databaseName));
        }

        public string CreateDatabaseData(AbstractUserContext userContext, DataBaseTypeEnum databaseType, string connectionString, string databaseName, string agentId, bool useCurrentDatabase, string flowId)
        {
            return Invoke("CreateDatabaseData", s => s.CreateDatabaseData(userContext, databaseType, connectionString, databaseName, agentId, useCurrentDatabase, flowId));
        }

        public string StartGetAllTableDefinitions(AbstractUserContext userContext, DataBaseTypeEnum databaseType, string connectionString, string agentId, bool useCurrentDatabase, string flowId)
        {
            return Invoke("StartGetAllTableDefinitions", s => s.StartGetAllTableDefinitions(userContext, databaseType, connectionString, agentId, useCurrentDatabase, flowId));
        }

        public DatabaseTableDefinition[] GetGetAllTableDefinitionsResult(AbstractUserContext userContext, string requestId)
        {
            return Invoke("GetGetAllTableDefinitionsResult", s => s.GetGetAllTableDefinitionsResult(userContext, requestId));
        }

        public string StartGetAllViewDefinitions(AbstractUserContext userContext, DataBaseTypeEnum databaseType, string connectionString, string agentId, bool useCurrentDatabase, string flowId)
        {
            return Invoke("StartGetAllViewDefinitions", s => s.StartGetAllViewDefinitions(userContext, databaseType, connectionString, agentId, useCurrentDatabase, flowId));
        }

        public DatabaseViewDefinition[] GetGetAllViewDefinitionsResult(AbstractUserContext userContext, string requestId)
        {
            return Invoke("GetGetAllViewDefinitionsResult", s => s.GetGetAllViewDefinitionsResult(userContext, requestId));
        }

        public string StartGetAllProcedureDefinitions(AbstractUserContext userContext, DataBaseTypeEnum databaseType, string connectionString, string agentId, bool useCurrentDatabase, string flowId)
        {
            return Invoke("StartGetAllProcedureDefinitions", s => s.StartGetAllProcedureDefinitions(userContext, databaseType, connectionString, agentId, useCurrentDatabase, flowId));
        }

        public DatabaseStoredProcedureDefinition[] GetGetAllProcedureDefinitionsResult(AbstractUserContext userContext, string requestId)
        {
            return Invoke("GetGetAllProcedureDefinitionsResult", s => s.GetGetAllProcedureDefinitionsResult(userContext, requestId));
        }

        public string StartGetAllTableInfo(AbstractUserContext userContext, string databaseId)
        {
            return Invoke("StartGetAllTableInfo", s => s.StartGetAllTableInfo(userContext, databaseId));
        }

        public DBTableInfo[] GetGetAllTableInfoResult(AbstractUserContext userContext, string requestId)
        {
            return Invoke("GetGetAllTableInfoResult", s => s.GetGetAllTableInfoResult(userContext, requestId));
        }

        public string StartGetAllViewInfo(AbstractUserContext userContext, string databaseId)
        {
            return Invoke("StartGetAllViewInfo", s => s.StartGetAllViewInfo(userContext, databaseId));
        }

        public DBTableInfo[] GetGetAllViewInfoResult(AbstractUserContext userContext, string requestId)
        {
            return Invoke("GetGetAllViewInfoResult", s => s.GetGetAllViewInfoResult(userContext, requestId));
        }

        public BaseDatabaseTableDefinition GetDatabaseObjectDefinition(AbstractUserContext userContext, string databaseId, string schemaName, string objectName)
        {
            return Invoke("GetDatabaseObjectDefinition", s => s.GetDatabaseObjectDefinition(userContext, databaseId, schemaName, objectName));
        }

        public void AddTables(AbstractUserContext userContext, string databaseId, DatabaseTableDefinition[] tables)
        {
            Invoke("AddTables", s => s.AddTables(userContext, databaseId, tables));
        }

        public void AddViews(AbstractUserContext userContext, string databaseId, DatabaseViewDefinition[] views)
        {
            Invoke("AddViews", s => s.AddViews(userContext, databaseId, views));
        }

        public void AddProcedures(AbstractUserContext userContext, string databaseId, DatabaseStoredProcedureDefinition[] procedures)
        {
            Invoke("AddProcedures", s => s.AddProcedures(userContext, databaseId, procedures));
        }
    }
}
