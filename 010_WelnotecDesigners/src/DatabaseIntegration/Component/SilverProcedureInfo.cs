/*
 * Wraps a stored procedure definition in an editable object that can be bound to a view. The
 * definition constructor copies the name, schema, id, keys and ReturnsData and keeps the source
 * object. GetProcedureDefinition writes the edited values back into that same object, or into a
 * new one if none was supplied. Only ReturnsData and IsSelected raise PropertyChanged.
 * ProcedureComparerByName treats two wrappers as equal when their procedure and schema names
 * match, so collections can be de-duplicated by qualified name.
 */
using System;
using System.Collections.Generic;
using DecisionsFramework.ServiceLayer.Services.DatabaseIntegration;
using System.ComponentModel;
using DecisionsFramework.ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions;

namespace Welnotec.Designers.DatabaseIntegration.Component
{
    public class SilverProcedureInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// Null after the parameterless constructor; GetProcedureDefinition then creates the
        /// definition on first call.
        /// </summary>
        DatabaseStoredProcedureDefinition procedure = null;
        string procName;
        string schemaName;
        string procedureId;
        /// <summary>
        /// Cache for ProcedureDefinitionName. It is filled on the first read and is not cleared
        /// when ProcedureName or SchemaName change afterwards.
        /// </summary>
        string procDescription = null;
        bool returnsData = false;
        ProcedureParameterDefinition[] keys;
        bool isSelected = false;

        public SilverProcedureInfo()
        {
        }


        /// <summary>
        /// ReturnsData is copied from the definition here, so a loaded procedure keeps its stored
        /// setting.
        /// </summary>
        public SilverProcedureInfo( DatabaseStoredProcedureDefinition procedure )
        {
            this.ProcedureName = procedure.StoredProcName;
            this.SchemaName = procedure.SchemaName;
            // ProcedureId is read here but is not written back by GetProcedureDefinition.
            this.ProcedureId = procedure.DefinitionId;
            this.Keys = procedure.Keys;
            // Assigns the field rather than the property, so no PropertyChanged is raised during
            // construction.
            this.returnsData = procedure.ReturnsData;
            this.procedure = procedure;
        }

        public string ProcedureName
        {
            get { return procName; }
            set { procName = value; }
        }

        public string SchemaName
        {
            get { return schemaName; }
            set { schemaName = value; }
        }

        public string ProcedureId
        {
            get { return procedureId; }
            set { procedureId = value; }
        }

        public ProcedureParameterDefinition[] Keys
        {
            get { return keys; }
            set { keys = value; }
        }

        public bool ReturnsData
        {
            get 
            { 
                return returnsData; 
            }
            set
            {
                returnsData = value;
                this.OnPropertyChanged("ReturnsData");
            }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set 
            { 
                isSelected = value;
                this.OnPropertyChanged("IsSelected");
            }
        }

        public string ProcedureDefinitionName
        {
            get 
            {
                // Example: schema "dbo" and name "GetOrders" give "dbo.GetOrders", while an empty
                // schema gives just "GetOrders". A null or empty result is not cached and is
                // recomputed on the next read.
                if( string.IsNullOrEmpty( procDescription ) )
                        procDescription = string.IsNullOrEmpty( this.SchemaName ) 
                            ? this.ProcedureName : string.Format( "{0}.{1}", this.SchemaName, this.ProcedureName );
                return procDescription; 
            }
        }

        /// <summary>
        /// Reuses the wrapped definition, so any of its fields not assigned below keep their loaded
        /// values. EntityName is taken from the qualified display name.
        /// </summary>
        internal DatabaseStoredProcedureDefinition GetProcedureDefinition()
        {
            if (procedure == null)
                procedure = new DatabaseStoredProcedureDefinition();
            procedure.EntityName = this.ProcedureDefinitionName;
            procedure.StoredProcName = this.ProcedureName;
            procedure.SchemaName = this.SchemaName;
            procedure.Keys = Keys;
            procedure.ReturnsData = ReturnsData;
            return procedure;
        }

        /// <summary>
        /// PropertyChanged implementations
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged( string propertyName )
        {
            // Copies the delegate to a local first, so a handler removed between the null check
            // and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler( this, new PropertyChangedEventArgs( propertyName ) );
        }
    }

    public class ProcedureComparerByName : IEqualityComparer<SilverProcedureInfo>
    {
        #region IEqualityComparer<ProcedureInfo> Members

        public bool Equals( SilverProcedureInfo x, SilverProcedureInfo y )
        {
            // Covers the same instance, including both being null.
            if (Object.ReferenceEquals( x, y )) return true;

            if (Object.ReferenceEquals( x, null ) ||
                Object.ReferenceEquals( y, null ))
                return false;

            // Uses ordinal string equality, so a null name only matches another null name.
            return x.ProcedureName == y.ProcedureName && x.SchemaName == y.SchemaName;
        }

        public int GetHashCode( SilverProcedureInfo obj )
        {
            if (Object.ReferenceEquals( obj, null )) return 0;

            // XORs the two hashes, with null counting as 0. Equal names always give equal hashes,
            // which keeps this consistent with Equals.
            return (obj.ProcedureName == null ? 0 : obj.ProcedureName.GetHashCode()) ^ (obj.SchemaName == null ? 0 : obj.SchemaName.GetHashCode());
        }
        #endregion
    }
}
