/*
 * Exposes the column configuration along with the field names and types it draws on. Every read or
 * write of Columns copies the current Fields and FieldTypes into each column so column editors can
 * offer those fields. Reading Fields raises BeforeGetFields, which may start a background refresh
 * in UpdateFieldsAndTypes, so a read of Columns can also trigger one.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Core.FormDesignerModel;
using static NorbeTix.UI.SilverServices;
using DecisionsFramework;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.Design.Report;
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.Design.Report.SubcalcFields;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.SL;
using DecisionsFramework.Utilities;
using DecisionsFramework.Utilities.validation.Rules;
using DecisionsFramework.Design.Flow.Mapping;
using System.Linq.Expressions;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.Core;
using DecisionsFramework.Utilities.Data;
using static NorbeTix.UI.Extenders;
using Welnotec.Core.Basic.Extenders;

namespace Welnotec.Components
{
    public partial class SilverDynamicDataGrid
    {
        [WritableValue()]
        [PropertyClassification(0, "Columns", "Column Information")]
        [PropertyHiddenByValue("Type", null, true)]
        [LinkArrayEditor(false, false, false, ArraySortOrder.NoSorting, false)]
        public GridColumn[] Columns
        {
            get
            {
                // Reading Fields here raises BeforeGetFields, so this getter can start a field
                // refresh.
                FillFields(columns);
                return columns;
            }
            set
            {
                columns = value;
                FillFields(columns);
                OnPropertyChanged("Columns");
            }
        }

        /// <summary>
        /// Every column is given the same two array references, not copies; null columns do
        /// nothing.
        /// </summary>
        protected void FillFields(GridColumn[] columns)
        {
            if (columns != null)
            {
                foreach (GridColumn col in columns)
                {
                    col.Fields = Fields;
                    col.FieldTypes = FieldTypes;
                }
            }
        }

        [WritableValue()]
        [PropertyHidden()]
        public string[] Fields
        {
            get
            {
                // The value returned is the one held now; a refresh started by the event lands
                // later through the setter.
                if (BeforeGetFields != null)
                    BeforeGetFields();
                return this.fields;
            }
            set
            {
                this.fields = value;
                base.OnPropertyChanged("Fields");
            }
        }

        [WritableValue]
        [PropertyHidden]
        public string[] FieldTypes
        {
            get
            {
                return fieldTypes;
            }
            set
            {
                this.fieldTypes = value;
                base.OnPropertyChanged("FieldTypes");
            }
        }
    }
}
