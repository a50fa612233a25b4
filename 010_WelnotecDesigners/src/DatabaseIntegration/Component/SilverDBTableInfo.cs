/*
 * Identifies a table by its database, schema and table name, copied from a DBTableInfo or passed
 * in directly. It overrides equality and hashing so instances can be compared by value or used as
 * keys. ToString gives a short display form.
 */
using DecisionsFramework.Data.DataTypes;
using System;
using System.ComponentModel;

namespace Welnotec.Designers.DatabaseIntegration.Component
{
    public class SilverDBTableInfo
    {
        public SilverDBTableInfo() { }

        public SilverDBTableInfo(DBTableInfo dbInfo)
        {
            this.tableName = dbInfo.TableName;
            this.databaseName = dbInfo.DatabaseName;
            this.schemaName = dbInfo.SchemaName;
        }

        public SilverDBTableInfo(string databaseName, string schemaName, string tableName)
        {
            this.DatabaseName = databaseName;
            this.SchemaName = schemaName;
            this.TableName = tableName;
        }

        string tableName;
        public string TableName
        {
            get { return tableName; }
            set { tableName = value; }
        }
        string schemaName;
        public string SchemaName
        {
            get { return schemaName; }
            set { schemaName = value; }
        }
        string databaseName;
        public string DatabaseName
        {
            get { return databaseName; }
            set { databaseName = value; }
        }

        /// <summary>
        /// All three names must match, and string.Equals compares them ordinally and
        /// case-sensitively, so "Orders" and "orders" are different tables.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is SilverDBTableInfo))
                return false;
            SilverDBTableInfo other = obj as SilverDBTableInfo;
            return this.TableName.Equals(other.TableName) && this.SchemaName.Equals(other.SchemaName) && this.DatabaseName.Equals(other.DatabaseName);
        }
        public override string ToString()
        {
            // Leaves out the database name, so schema "dbo" and table "Orders" show as
            // "dbo.Orders". Tables with the same name in different databases therefore display
            // identically.
            return String.Format("{0}.{1}", this.SchemaName, this.TableName);
        }

        public override int GetHashCode()
        {
            // A null name is hashed as the empty string, so the hash can still be computed when
            // some name parts are missing.
            return (this.tableName ?? String.Empty).GetHashCode() ^ (this.schemaName ?? String.Empty).GetHashCode() ^ (this.tableName ?? String.Empty).GetHashCode();
        }
    }
}
