/*
 * Holds the core of a form data grid component as seen by the designer. The constructor wires four
 * internal events to handlers defined in the other parts of the class. Read and Save persist the
 * outcome-path lists and the chosen type. A set of read-only flags derived from GridMode decides
 * which properties the property window shows. LoadFields turns the type's properties into Fields,
 * FieldTypes and Columns, and InputData tells the form which inputs the grid consumes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.DataGrid;
using NorbeTix.UI.Core;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Dialogs;
using static NorbeTix.UI.Extenders;
using NorbeTix.UI.Providers;
using static NorbeTix.UI.SilverServices;
using DecisionsFramework;
using DecisionsFramework.Design;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.Design.Report;
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.Design.Report.SubcalcFields;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.SL;
using DecisionsFramework.Utilities;
using DecisionsFramework.Utilities.Data;
using DecisionsFramework.Utilities.validation.Rules;
using Welnotec.Controls.ReportDesigner;
using Welnotec.Components.Editors;
using Welnotec.Core.Basic.Extenders;


namespace Welnotec.Components
{
    [SilverComponent("Data Grid")]
    [ValidationRules]
    public partial class SilverDynamicDataGrid : ContentBase<SilverDynamicDataGridGrid>, ISilverFormDataProducer, ISilverFormDataConsumer, IObjectEditorSource, ISilverFormEventsProvider
    {
        /// <summary>
        /// Each read of Fields raises BeforeGetFields and so runs UpdateFieldsAndTypes. LoadFields
        /// resolves non-native property types through GetDecisionsTypeFullName and, once Columns is
        /// set, calls UpdateGridColumns through UpdateColumns. Properties with unresolved types are
        /// reported through ColumnsTypeNotFound, which shows an error dialog.
        /// </summary>
        public SilverDynamicDataGrid()
            : base(new Size(300, 300))
        {
            BeforeGetFields += new Action(UpdateFieldsAndTypes);
            GetDecisionsTypeFullName += new Func<DecisionsType, string>(GetTypeFullName);
            UpdateColumns += new Action(UpdateGridColumns);
            ColumnsTypeNotFound += new Action<List<string>>(OnColumnsTypeNotFound);
        }

        /// <summary>
        /// The base state is read first, then the three values saved by Save under the same keys.
        /// The backing fields are assigned directly, so loading does not run the Type setter:
        /// EntityIDField is not cleared and LoadFields does not run.
        /// </summary>
        public override void Read(ReadStream stream)
        {
            base.Read(stream);

            requiredOnOutputs = stream.GetValue<string[]>("RequiredOnOutputs");
            optionalOnOutputs = stream.GetValue<string[]>("OptionalOnOutputs");
            type = stream.GetValue<DecisionsType>("Type");
        }
        public override void Save(WriteStream stream)
        {
            base.Save(stream);

            // These keys must match the ones Read looks up.
            stream.Add("RequiredOnOutputs", requiredOnOutputs);
            stream.Add("OptionalOnOutputs", optionalOnOutputs);
            stream.Add("Type", type);
        }

        [PropertyHidden]
        public string[] Paths
        {
            // Returns an empty array instead of null, because FillOutcomePaths compares its Length
            // with the form's scenario count.
            get { return paths == null ? new string[0] : paths; }
            set
            {
                paths = value;
                OnPropertyChanged("Paths");
            }
        }

        [PropertyHidden]
        public string[] OutcomePaths
        {
            // Each read refreshes the list from the owning form through FillOutcomePaths. If no
            // form is found, the last stored value is returned, which may be null.
            get
            {
                FillOutcomePaths();
                return outcomePaths;
            }
            // Assigned values are discarded, so the list only ever comes from the form.
            set
            {
            }
        }

        /// <summary>
        /// Raised from the Fields getter and handled only by UpdateFieldsAndTypes, which the
        /// constructor attaches.
        /// </summary>
        private event Action BeforeGetFields;

        [PropertyHidden]
        public bool ShowRowActionsProperty
        {
            get
            {
                // Also gates the SelectDefaultItems, SelectAll and ShowRowActions getters, which
                // return false outside these three modes whatever was stored.
                return this.GridMode == GridMode.OutputOnly || this.GridMode == GridMode.SelectSingle || this.GridMode == GridMode.SelectMultiple;
            }
        }

        [PropertyHidden]
        public bool ShowDefaultSelection
        {
            get
            {
                // Reading this flag clears the stored Select All choice whenever the mode is not
                // SelectMultiple, so a choice made under SelectMultiple does not carry over to
                // other modes.
                if (this.GridMode != GridMode.SelectMultiple)
                    selectedAll = false;
                // Example: in SelectMultiple with SelectAll true the result is false, because
                // selecting everything leaves no default selection to configure.
                return !SelectAll && (this.GridMode == GridMode.SelectSingle || this.GridMode == GridMode.SelectMultiple);
            }
        }
        [PropertyHidden]
        public bool ShowSelectedDataName
        {
            get
            {
                return this.ShowDefaultSelection && this.SelectDefaultItems;
            }
        }
        [PropertyHidden]
        public bool ShowSelectAll
        {
            get
            {
                return this.GridMode == GridMode.SelectMultiple;
            }
        }
        [PropertyHidden()]
        public bool ShowPreviewProperty
        {
            get
            {
                return (this.GridMode == GridMode.OutputOnly || this.GridMode == GridMode.SelectSingle);
            }
        }
        [PropertyHidden()]
        public bool ShowEntityIDFieldProperty
        {
            get
            {
                // The entity ID field is needed by row actions, or by a preview whose mode is not
                // None. For example, SelectSingle with ShowPreview on and PreviewMode Inline shows
                // it even when ShowRowActions is off.
                return
                    (ShowRowActionsProperty && ShowRowActions) ||
                    (ShowPreviewProperty && ShowPreview && (PreviewMode != PreviewDisplayMode.None));
            }
        }
        [PropertyHidden]
        public bool ShowActionsProperty
        {
            get
            {
                return (this.ShowPreviewProperty && this.ShowPreview && (PreviewMode != PreviewDisplayMode.None));
            }
        }

        /// <summary>
        /// Resolves the full type name of a non-native type. The constructor attaches
        /// GetTypeFullName, which asks the data structure service.
        /// </summary>
        public event Func<DecisionsFramework.Design.Flow.Mapping.DecisionsType, string> GetDecisionsTypeFullName;

        public event Action UpdateColumns;

        public event Action<List<string>> ColumnsTypeNotFound;

        /// <summary>
        /// Rebuilds the field list and the default column set from the type's non-list properties.
        /// It runs on a background thread through SetDisplayFields, or directly from the Type
        /// setter, and returns at once without a type.
        /// </summary>
        private void LoadFields()
        {
            if (type == null)
                return;

            var fieldList = new List<string>();
            var columnList = new List<GridColumn>();
            var fieldTypesList = new List<string>();
            DataDescription[] dataDescriptions;
            lock (typeLock)
            {
                // typeLock serializes this lookup with the same lookup in UpdateFieldsAndTypes,
                // which may be running on another thread.
                dataDescriptions = DataUtilities.GetDataDescriptionsForType(Type, DataDescriptionType.Properties);
            }

            List<string> wrongTypes = new List<string>();
            foreach (DataDescription description in dataDescriptions)
            {
                if (description.IsList)
                {   // We're skipping collection properties.
                    continue;
                }
                // Properties without a type are reported by name only; unnamed ones are dropped
                // silently.
                if (description.Type == null)
                {
                    if (!string.IsNullOrWhiteSpace(description.Name))
                        wrongTypes.Add(description.Name);
                }
                else
                {
                    DecisionsNativeType nativeType = description.Type as DecisionsNativeType;
                    // Native types carry their own SilverlightAssemblyQualifiedName. Other types
                    // need the resolver event, and if nothing is attached the name stays null and
                    // the property is reported.
                    string fullName = nativeType != null ? nativeType.SilverlightAssemblyQualifiedName
                        : (GetDecisionsTypeFullName != null ? this.GetDecisionsTypeFullName(description.Type) : null);

                    if (string.IsNullOrEmpty(fullName))
                    {
                        wrongTypes.Add(description.Name);
                        continue;
                    }
                    fieldList.Add(description.Name);
                    // Default column: groupable, not sortable, visible, 100 wide, with title and
                    // field name both taken from the property name.
                    GridColumn col = new GridColumn();
                    col.CanGroup = true;
                    col.CanSort = false;
                    col.OrderBy = SortOrder.None;
                    col.IsVisible = true;
                    col.Title = description.Name;
                    col.FieldName = description.Name;
                    col.Width = 100;
                    col.FullTypeName = fullName;
                    columnList.Add(col);

                    // FieldTypes is kept parallel to Fields, with the same index for the same
                    // property.
                    fieldTypesList.Add(col.FullTypeName);
                }
            }

            // All unresolved names are reported in one call after the loop rather than one dialog
            // per property.
            if (wrongTypes.Count > 0 && ColumnsTypeNotFound != null)
            {
                ColumnsTypeNotFound(wrongTypes);
            }

            // Fields and FieldTypes are assigned before Columns because the Columns setter copies
            // both arrays into every column. Assigning Columns replaces any columns the user
            // configured before.
            Fields = fieldList.ToArray();
            FieldTypes = fieldTypesList.ToArray();
            Columns = columnList.ToArray();
            if (UpdateColumns != null)
                UpdateColumns();
        }

        /// <summary>
        /// SelectionChanged is the only event listed; OnSelectedRowChanged raises it.
        /// </summary>
        public SilverFormEvent[] ProvidedEvents
        {
            get
            {
                return new SilverFormEvent[] { SilverFormEvents.SelectionChanged };
            }
        }

        private void OnColumnsTypeNotFound(List<string> colums)
        {
            // One name gives the singular message. Several are joined, so ["A","B"] produces
            // "Columns A, B of the selected type have unknown types."
            MessageDialog.Error("Error Loading Type", colums.Count == 1 ? "Column " + colums[0] + " of the selected type has an unknown type." :
                "Columns " + string.Join(", ", colums.ToArray()) + " of the selected type have unknown types.");
        }

        /// <summary>
        /// Returns up to two inputs: the row list under InputDataName, and the default selection
        /// when selected items are preloaded rather than all selected.
        /// </summary>
        public DataDescription[] InputData
        {
            get
            {
                List<DataDescription> descriptions = new List<DataDescription>();

                if (this.Type != null && !string.IsNullOrWhiteSpace(InputDataName))
                {
                    descriptions.Add(new DataDescription(this.Type, this.InputDataName, true));
                }
                
                if(this.Type != null && !SelectAll && SelectDefaultItems && !string.IsNullOrWhiteSpace(SelectedItemDataName))
                {
                    // The selection input is a list only in SelectMultiple; in SelectSingle it is
                    // a single object of the grid's type.
                    descriptions.Add(new DataDescription(this.type, SelectedItemDataName, this.GridMode == GridMode.SelectMultiple));
                }

                return descriptions.ToArray();
            }
        }
    }
}
