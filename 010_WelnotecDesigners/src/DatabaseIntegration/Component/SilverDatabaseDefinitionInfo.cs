/*
 * Plain data holder for a database definition: its name, connection string, database type, table
 * definitions and a list of procedure names. Nothing raises change notifications. The arrays are
 * handed out by reference, so changing an element of Tables or Procedures changes this object.
 */
using System;
using System.ComponentModel;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Services.DatabaseIntegration;


namespace Welnotec.Designers.DatabaseIntegration.Component
{
	public class SilverDatabaseDefinitionInfo
	{
        public String[] Procedures;

        private String name;
        public String Name
        {
            get { return name; }
            set { name = value; }
        }

        private String connectionString;
        public String ConnectionString
        {
            get { return connectionString; }
            set { connectionString = value; }
        }

        private DataBaseTypeEnum databaseType;
        public DataBaseTypeEnum DatabaseType
        {
            get { return databaseType; }
            set { databaseType = value; }
        }

        private DatabaseTableDefinition[] tables;
        public DatabaseTableDefinition[] Tables
        {
            get { return tables; }
            set { tables = value; }
        }
	}

}
