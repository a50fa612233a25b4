// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the data classes of database
// integration definitions (tables, views, stored procedures, access rules, query parameters) as the database
// designer reads and writes them, and the message the server sends when a definition is saved.
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions;

namespace DecisionsFramework.ServiceLayer
{
    /// <summary>Kinds of database a definition can connect to.</summary>
    public enum DataBaseTypeEnum
    {
        SqlServer,
        MySql,
        Oracle,
        PostgreSql,
        OleDb,
        Odbc,
        RecordUpdateFlow
    }
}

namespace DecisionsFramework.ServiceLayer.Services.DatabaseIntegration
{
    /// <summary>What tables and views share: the table, its columns and keys, and the read operations.</summary>
    public class BaseDatabaseTableDefinition
    {
        public string EntityFolderID { get; set; }
        public string DefinitionId { get; set; }
        public string EntityName { get; set; }
        public string TableName { get; set; }
        public string SchemaName { get; set; }
        public bool IsTableNameQuoted { get; set; }
        public string IdentityColumn { get; set; }
        public string[] Keys { get; set; }
        public ParameterDefinition[] Fields { get; set; }
        public DatabaseTableAccessDefinition[] AccessDefinitions { get; set; }
        public bool Count { get; set; }
        public bool GetAll { get; set; }
        public bool GetById { get; set; }
        public bool Exists { get; set; }
    }

    public class DatabaseTableDefinition : BaseDatabaseTableDefinition
    {
        public bool Insert { get; set; }
        public bool Update { get; set; }
        public bool InsertOrUpdate { get; set; }
        public bool Delete { get; set; }
    }

    public class DatabaseViewDefinition : BaseDatabaseTableDefinition
    {
    }

    public class DatabaseStoredProcedureDefinition
    {
        public string EntityFolderID { get; set; }
        public string DefinitionId { get; set; }
        public string EntityName { get; set; }
        public string StoredProcName { get; set; }
        public string SchemaName { get; set; }
        public ProcedureParameterDefinition[] Keys { get; set; }
        public bool ReturnsData { get; set; }
    }

    /// <summary>A named set of columns a user may read through a table definition.</summary>
    public class DatabaseTableAccessDefinition
    {
        public string Name { get; set; }
        public string[] FieldNames { get; set; }
    }

    public static class DefinitionServices
    {
        public static class Comunication
        {
            /// <summary>Sent on the database notification bus when saving definitions ends.</summary>
            public class DefinitionSaved
            {
                public bool IsSuccsess { get; set; }
                public string ErrorMessage { get; set; }
            }
        }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions
{
    /// <summary>One column: its name, .NET type name and database type name.</summary>
    public class ParameterDefinition
    {
        public string Name { get; set; }
        public string TypeName { get; set; }
        public string DBTypeName { get; set; }
    }

    public class QueryParameterDefinition
    {
        public string Name { get; set; }
        public string TypeName { get; set; }
        public DataPair DefaultValue { get; set; }
    }
}

namespace DecisionsFramework.Data.DataTypes
{
    public class DBTableInfo
    {
        public string DatabaseName { get; set; }
        public string SchemaName { get; set; }
        public string TableName { get; set; }
    }

    /// <summary>The first rows a query returns when it is tried in the designer, with its columns.</summary>
    public class QueryPreview
    {
        public DecisionsFramework.ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions.ParameterDefinition[] Columns { get; set; }
        public object[][] Rows { get; set; }
    }
}

namespace DecisionsFramework.ServiceLayer
{
    /// <summary>State of a long server request that the client polls by its id.</summary>
    public enum RequestStatus
    {
        Pending,
        Complete,
        Failed
    }
}
