using System;
using System.ComponentModel;
using System.Linq;
using DecisionsFramework.ServiceLayer.Services.DatabaseIntegration;
using DecisionsFramework.ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions;

namespace Welnotec.Designers.DatabaseIntegration.Component
{
    /// <summary>
    /// Bindable designer copy of a table or view definition: the fields shared by both, the key
    /// columns and the row operations that do not change data. Subclasses copy it back into the
    /// framework definition through InitDefinition.
    /// </summary>
    public class SilverBaseTableDefinition : INotifyPropertyChanged
    {
        protected string[] keys;
        private string definitionId;
        private string definitionName;
        private string tableName;
        private string schemaName;
        private string identityColumn;
        private bool isTableNameQuoted;
        private bool isSelected;
        private bool count;
        private bool getAll;
        private bool getById;
        private bool exists;
        private ParameterDefinition[] fields;
        private ParameterDefinition[] allFields;
        private SilverAccessDefinition[] accessDefinitions;

        public SilverBaseTableDefinition()
        {
        }

        /// <summary>
        /// Copies a stored definition. Its fields are the only columns known until the table is read
        /// again from the database, so they are also the fields on offer.
        /// </summary>
        public SilverBaseTableDefinition(BaseDatabaseTableDefinition definition)
        {
            definitionId = definition.DefinitionId;
            definitionName = definition.EntityName;
            tableName = definition.TableName;
            schemaName = definition.SchemaName;
            identityColumn = definition.IdentityColumn;
            isTableNameQuoted = definition.IsTableNameQuoted;
            keys = definition.Keys;
            fields = definition.Fields;
            allFields = definition.Fields;
            count = definition.Count;
            getAll = definition.GetAll;
            getById = definition.GetById;
            exists = definition.Exists;
            accessDefinitions = definition.AccessDefinitions == null
                ? null
                : definition.AccessDefinitions.Select(a => new SilverAccessDefinition(a)).ToArray();
        }

        public string DefinitionId
        {
            get { return definitionId; }
            set { definitionId = value; OnPropertyChanged("DefinitionId"); }
        }

        public string DefinitionName
        {
            get { return definitionName; }
            set { definitionName = value; OnPropertyChanged("DefinitionName"); }
        }

        public string TableName
        {
            get { return tableName; }
            set { tableName = value; OnPropertyChanged("TableName"); }
        }

        public string SchemaName
        {
            get { return schemaName; }
            set { schemaName = value; OnPropertyChanged("SchemaName"); }
        }

        public string IdentityColumn
        {
            get { return identityColumn; }
            set { identityColumn = value; OnPropertyChanged("IdentityColumn"); }
        }

        public bool IsTableNameQuoted
        {
            get { return isTableNameQuoted; }
            set { isTableNameQuoted = value; OnPropertyChanged("IsTableNameQuoted"); }
        }

        /// <summary>Whether the table is picked in a selector list.</summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set { if (isSelected == value) return; isSelected = value; OnPropertyChanged("IsSelected"); }
        }

        public virtual string[] Keys
        {
            get { return keys; }
            set
            {
                if (keys == value) return;
                keys = value;
                // Without a key no single row can be addressed.
                if (keys == null || keys.Length == 0)
                    this.GetById = this.Exists = false;
                OnPropertyChanged("Keys");
                OnPropertyChanged("KeysString");
                OnPropertyChanged("IsKeyDefined");
            }
        }

        /// <summary>The key columns as shown in a list, e.g. "Id, Code".</summary>
        public string KeysString
        {
            get { return keys == null ? string.Empty : string.Join(", ", keys); }
        }

        public bool IsKeyDefined
        {
            get { return keys != null && keys.Length > 0; }
        }

        /// <summary>The columns the definition uses.</summary>
        public ParameterDefinition[] Fields
        {
            get { return fields; }
            set { fields = value; OnPropertyChanged("Fields"); }
        }

        /// <summary>Every column of the table, offered when picking fields and access rules.</summary>
        public ParameterDefinition[] AllFields
        {
            get { return allFields; }
            set
            {
                allFields = value;
                // A new table starts with all of its columns in use.
                if (fields == null) fields = value;
                OnPropertyChanged("AllFields");
            }
        }

        public SilverAccessDefinition[] AccessDefinitions
        {
            get { return accessDefinitions; }
            set { accessDefinitions = value; OnPropertyChanged("AccessDefinitions"); }
        }

        public bool Count
        {
            get { return count; }
            set { if (count == value) return; count = value; OnPropertyChanged("Count"); }
        }

        public bool GetAll
        {
            get { return getAll; }
            set { if (getAll == value) return; getAll = value; OnPropertyChanged("GetAll"); }
        }

        public bool GetById
        {
            get { return getById; }
            set { if (getById == value) return; getById = value; OnPropertyChanged("GetById"); }
        }

        public bool Exists
        {
            get { return exists; }
            set { if (exists == value) return; exists = value; OnPropertyChanged("Exists"); }
        }

        /// <summary>
        /// Writes the shared values into a framework definition; access rules are written only when
        /// this copy holds some.
        /// </summary>
        protected void InitDefinition(BaseDatabaseTableDefinition definition)
        {
            definition.DefinitionId = DefinitionId;
            definition.EntityName = DefinitionName;
            definition.TableName = TableName;
            definition.SchemaName = SchemaName;
            definition.IdentityColumn = IdentityColumn;
            definition.IsTableNameQuoted = IsTableNameQuoted;
            definition.Keys = Keys;
            definition.Fields = Fields;
            definition.Count = Count;
            definition.GetAll = GetAll;
            definition.GetById = GetById;
            definition.Exists = Exists;
            if (AccessDefinitions != null)
                definition.AccessDefinitions = AccessDefinitions
                    .Select(a => new DatabaseTableAccessDefinition { Name = a.Name, FieldNames = a.FieldNames }).ToArray();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
