/*
 * Covers the grid's runtime behavior. DynamicGridRow wraps a row's values by column name.
 * ProduceData turns the grid's current rows or selection into the form's output dictionary, with a
 * shape that depends on GridMode. Add and remove buttons placed elsewhere on the form are linked
 * by component name, and their click handlers create a new row object (added off the UI thread,
 * then appended on it) or delete the selected rows. GetValidationIssues checks the designer
 * configuration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.DataGrid;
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
    public partial class SilverDynamicDataGrid
    {
        /// <summary>
        /// Represents a row in a Dynamic Grid.
        /// </summary>
        public class DynamicGridRow
        {
            /// <summary>
            /// Set once in the constructor and never null afterwards, so Contains and the indexer
            /// need no null check.
            /// </summary>
            private Dictionary<string, Object> data;
            private object listObject;

            /// <summary>
            /// Constructor that sets the Data and the List Object.
            /// </summary>
            /// <param name="data">Data in the row.</param>
            /// <param name="listObject">The object that may represent this row.</param>
            public DynamicGridRow(Dictionary<string, object> data, object listObject)
            {
                this.data = data ?? new Dictionary<string, object>();
                this.listObject = listObject;
            }

            /// <summary>
            /// Determines whether the given column name exists in the this row or not.
            /// </summary>
            public bool Contains(string columnName)
            {
                return data.ContainsKey(columnName);
            }

            /// <summary>
            /// Returns the object that represents this row or null.
            /// </summary>
            public object ListObject
            {
                get
                {
                    return listObject;
                }
            }
            /// <summary>
            /// Gets the value of the given column name.
            /// </summary>
            /// <returns>The value of the given column.</returns>
            public object this[string columnName]
            {
                get
                {
                    // A missing column throws instead of returning null; call Contains first when
                    // the column may be absent.
                    if(!data.ContainsKey(columnName))
                        throw new ArgumentException(string.Format("columnName '{0}' not found", columnName));
                    else
                        return data[columnName];
                }
            }
        }
        /// <summary>
        /// Static, so it is shared by every grid instance. It guards the type lookup in
        /// ConsumeDataAsync, unlike the per-instance typeLock.
        /// </summary>
        private static object asyncLock = new object();

        /// <summary>
        /// Produces nothing (an empty dictionary) without a type, in OutputOnly mode, or without a
        /// DataName. Otherwise DataName is always written, holding an array, a single row object or
        /// null depending on the branch.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, object> ProduceData(string outcomePath)
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            if (Type != null && this.GridMode != GridMode.OutputOnly && !string.IsNullOrEmpty(this.DataName))
            {
                // In EditableRows, once at least one row is selected, every row in the collection
                // view is returned with edited cell values written back, not only the selected
                // rows.
                if (this.GridMode == GridMode.EditableRows && this.TypedContent.SelectedItems != null && this.TypedContent.SelectedItems.Count > 0)
                {
                    // Holds the rows to return.
                    List<object> rowsToReturn = new List<object>();

                    // The element type of the output array is the runtime type of the first
                    // selected row's RowValue, so every returned row must be assignable to that
                    // type or the array copy below fails.
                    Type type = this.TypedContent.SelectedItems[0].GetValue<object>("RowValue").GetType();
                    // The member accessors are computed once for that type and reused for every
                    // non-dynamic row.
                    var localDMAs =  type.GetDataMemberAccessorsForClass();
                    foreach (ReportRowItem row in this.TypedContent.CollectionView)
                    {
                        ReportRow reportRow = row.ToReportRow();
                        object rowValue = row.GetValue<object>("RowValue");


                        if (!(rowValue is DynamicObject))
                        {
                            foreach (DataMemberAccessor dma in localDMAs)
                            {
                                DataPair match = reportRow.Data.FirstOrDefault(x => x.Name == dma.Name);
                                if (match == null)
                                    continue;
                                object value = null;
                                // When a cell's value type differs from the member type it is
                                // converted with the current UI culture; nullable members convert
                                // to their underlying type. For example, a cell text "42" for an
                                // int? member becomes 42.
                                if (match.OutputValue != null && (match.OutputValue).GetType() != dma.DataType)
                                {
                                    if (dma.DataType.IsNullable())
                                        value = match.OutputValue == null ? null : Convert.ChangeType(match.OutputValue, Nullable.GetUnderlyingType(dma.DataType), CultureInfo.CurrentUICulture);
                                    else
                                        value = Convert.ChangeType(match.OutputValue, dma.DataType, CultureInfo.CurrentUICulture);
                                }
                                else
                                    value = match.OutputValue;
                                dma.SetValue(rowValue, value);
                            }
                        }
                        else
                        {
                            DynamicObject dynObject = ((DynamicObject)rowValue);

                            // A dynamic row with no data yet, such as one created by the add
                            // button, is replaced by a new object built from all grid cells except
                            // RowValue. Otherwise its existing pairs are updated in place by name.
                            if (dynObject.Data == null || dynObject.Data.Length == 0)
                            {
                                DynamicObject newObject = new DynamicObject();
                                newObject.Type = dynObject.Type;
                                newObject.Data = reportRow.Data.Where(d => d.Name != "RowValue").ToArray();
                                rowValue = newObject;
                            }
                            else
                            {
                                foreach (DataPair pair in dynObject.Data)
                                {
                                    DataPair match = reportRow.Data.FirstOrDefault(x => x.Name == pair.Name);
                                    if (match == null)
                                        continue;
                                    pair.OutputValue = match.OutputValue;
                                }
                                rowValue = dynObject;
                            }
                        }
                        rowsToReturn.Add(rowValue);
                    }
                    // Array.CreateInstance produces a typed array, such as an array of the row
                    // type instead of object[], which downstream consumers expect.
                    Array tempArray = Array.CreateInstance(type, rowsToReturn.ToArray().Length);
                    Array.Copy(rowsToReturn.ToArray(), tempArray, rowsToReturn.ToArray().Length);
                    dict.Add(this.DataName, tempArray);
                }
                else if (this.GridMode != GridMode.SelectSingle && this.TypedContent.SelectedItems != null && this.TypedContent.SelectedItems.Count > 0
                     || this.GridMode == GridMode.SelectWithInlineEdit && this.TypedContent.DataSource!= null && this.TypedContent.DataSource.Count() > 0)
                {
                    // Holds the rows to return.
                    List<object> rowsToReturn = new List<object>();

                    IEnumerable<object> selected;
                    // In SelectWithInlineEdit every row is returned, and the current selection
                    // goes out separately under the _Selected key.
                    if (this.GridMode != GridMode.SelectWithInlineEdit)
                        selected = this.TypedContent.SelectedItems.OfType<object>();
                    else
                        selected = this.TypedContent.DataSource.OfType<object>();
                    Type type = selected.First().GetValue<object>("RowValue").GetType();
                    foreach (ReportRowItem item in selected)
                    {
                        rowsToReturn.Add(item.GetValue<object>("RowValue"));
                    }
                    Array tempArray = Array.CreateInstance(type, rowsToReturn.ToArray().Length);
                    Array.Copy(rowsToReturn.ToArray(), tempArray, rowsToReturn.ToArray().Length);
                    dict.Add(this.DataName, tempArray);
                    // Adding the selected row if it exists.
                    if (this.GridMode == GridMode.SelectWithInlineEdit)
                    {
                        // The _Selected key matches the extra output OutcomeScenarios declares for
                        // SelectWithInlineEdit.
                        if(this.TypedContent.SelectedItem != null)
                            dict.Add(this.DataName + "_Selected", (this.TypedContent.SelectedItem).GetValue<object>("RowValue"));
                    }
                }
                else if (this.TypedContent.SelectedItem != null)
                {
                    // Here the RowValue is returned as a single object, not wrapped in an array.
                    dict.Add(this.DataName, (this.TypedContent.SelectedItem).GetValue<object>("RowValue"));
                }
                else
                {
                    // The key is still written, with null, so consumers see an explicit empty
                    // result rather than a missing value.
                    dict.Add(this.DataName, null);
                    // Emptying the dataName if the selected row is empty.
                    if (this.GridMode == GridMode.SelectWithInlineEdit)
                        dict.Add(this.DataName + "_Selected", null);
                }
            }
            return dict;
        }


        #region DataGridAddButton
        [WritableValue()]
        [PropertyHidden]
        public SilverDynamicDataGridAddButton DataGridAddButton
        {
            get { return dataGridAddButton; }
            // The handler is removed before it is added, so assigning the same button again does
            // not attach it twice. ClickMode Release makes the click fire on mouse-up.
            set
            {
                dataGridAddButton = value;

                if (dataGridAddButton != null)
                {
                    Button button = dataGridAddButton.Content as Button;
                    if (button != null)
                    {
                        button.Click -= OnAddButtonClick;
                        button.ClickMode = ClickMode.Release;
                        button.Click += OnAddButtonClick;
                    }
                }
                base.OnPropertyChanged("DataGridAddButton");
            }
        }

        /// <summary>
        /// Creates a blank row object for the grid's type. EditableRows appends it directly and
        /// starts inline editing; every other mode first opens an edit dialog and adds the row
        /// through AddRow when the dialog calls back.
        /// </summary>
        private void OnAddButtonClick(object sender, RoutedEventArgs e)
        {
            if (this.GridMode == GridMode.OutputOnly) // This is to handle the case when the add button is clicked after it is hidden.
                return;
            object row = null;

            if (this.Type is DecisionsNativeType)
            {
                DecisionsNativeType nativeType = (DecisionsNativeType)type;
                Type t = TypeUtilities.FindTypeByFullName(nativeType.FullName);
                // Native types that DataPair knows are created directly. Other native types become
                // a DynamicObject whose defined type points at the native FullName.
                if (DataPair.GetKnownTypes().Contains(t))
                    row = Activator.CreateInstance(t);
                else
                {
                    DynamicObject o = new DynamicObject();
                    o.Type = new DecisionsDefinedType()
                    {
                        Name = type.Name,
                        DefinitionId = ((DecisionsNativeType)type).FullName
                    };
                    row = o;
                }
            }
            else if (this.Type is DecisionsDefinedType)
            {
                var definedType = (DecisionsDefinedType)this.Type;

                var o = new DynamicObject();
                o.Type = definedType;
                row = o;
            }


            // A type that is neither native nor defined leaves row null, and the click does
            // nothing.
            if (row != null)
            {
                // The dialog only offers visible columns whose type name resolves to a loaded
                // type.
                string[] visibleColumns = (Columns ?? new GridColumn[0]).Where(c => c.IsVisible && TypeUtilities.FindTypeByFullName(c.FullTypeName) != null).Select(c => c.FieldName).ToArray();
                if (this.GridMode == GridMode.EditableRows)
                {
                    AddRow(row);
                }
                else
                {
                    EditRowDialog window = new EditRowDialog(this.AddRow, row, visibleColumns);
                    window.WindowTitle = "Add Row";
                    window.Show();
                }
            }
        }

        /// <summary>
        /// Called on the UI thread, it restarts itself on a background thread. There it builds the
        /// ReportRow the same way ConsumeDataAsync does, then returns to the UI thread to append
        /// the row.
        /// </summary>
        private void AddRow(object editedRow)
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartSafeThread(this.AddRow, editedRow);
            }
            else
            {
                ReportRow row = new ReportRow();

                List<DataPair> rowData = new List<DataPair>();
                // One pair per property of the type, followed by the RowValue pair that
                // ProduceData and EditRow read back the original object from.
                DataDescription[] descriptions = DataUtilities.GetDataDescriptionsForType(this.Type, DataDescriptionType.Properties);
                foreach (DataDescription description in descriptions)
                {
                    DataPair dataPair = new DataPair();
                    dataPair.Name = description.Name;
                    dataPair.OutputValue = DataUtilities.GetValue(editedRow, description.Name);

                    rowData.Add(dataPair);
                }
                DataPair currentRowDescription = new DataPair();
                currentRowDescription.Name = "RowValue";
                currentRowDescription.OutputValue = editedRow;
                rowData.Add(currentRowDescription);

                row.Data = rowData.ToArray();

                // Add Entity IDField.
                if (!string.IsNullOrEmpty(EntityIDField) && Type is DecisionsNativeType
                                    && typeof(AbstractFolderEntity).IsAssignableFrom(TypeUtilities.FindTypeByFullName(((DecisionsNativeType)Type).SilverlightAssemblyQualifiedName)))
                {
                    object entityIDValue = DataUtilities.GetValue(editedRow, EntityIDField, false, true);

                    if (entityIDValue != null)
                    {
                        var outcome = new EntityReportAction();

                        outcome.EntityID = entityIDValue.ToString();
                        outcome.EntityTypeName = ((DecisionsNativeType)Type).FullName;

                        row.EntityActions = new[] { outcome };
                    }
                }
                // Appending, selecting the new last row and beginning an edit happen on the UI
                // thread, in that order, so the edit opens on the new row.
                SilverDispatcher.Send(new Action(() =>
                {
                    this.gridDataSource.Add(row);
                    this.TypedContent.Focus();
                    this.TypedContent.SelectedIndex = this.gridDataSource.Count - 1;

                    this.TypedContent.Grid.BeginEdit();
                }));
            }
        }

        [PropertyHidden]
        public List<SilverDynamicDataGridAddButton> DataGridAddButtonsList
        {
            get
            {
                if (dataGridAddButtonsList == null)
                    dataGridAddButtonsList = new List<SilverDynamicDataGridAddButton>();
                return dataGridAddButtonsList;
            }
            set
            {
                dataGridAddButtonsList = value;
            }
        }
        /// <summary>
        /// Rescans the form surface on every call, so the list always reflects the buttons placed
        /// at that moment. Without a surface the result is empty.
        /// </summary>
        private string[] GetAllAddButtons()
        {
            if (DataGridAddButtonsList != null)
            {
                DataGridAddButtonsList.Clear();
                if (this.Surface != null)
                {
                    DataGridAddButtonsList.AddRange(this.Surface.FilterChildren<SilverDynamicDataGridAddButton>());
                }
                return DataGridAddButtonsList.Select(d => d.ComponentName).ToArray();
            }
            else
            {
                return null;
            }
        }


        [PropertyHidden]
        public string[] AddButtonsList
        {
            get { return GetAllAddButtons(); }
        }


        [WritableValue()]

        [PropertyClassification(0, "Add Button", "Input Data")]
        [SelectStringEditor("AddButtonsList", SelectStringEditorType.UserEntry, true)]
        public string AddButton
        {
            // No add buttons on the surface clears both the stored name and the link. A linked
            // button's ComponentName overrides the stored name. Every read triggers a surface
            // scan.
            get
            {
                if ((this.AddButtonsList == null) || (this.AddButtonsList.Length == 0))
                {
                    addButton = null;
                    this.dataGridAddButton = null;
                }
                if (this.dataGridAddButton != null)
                {
                    addButton = dataGridAddButton.ComponentName;
                    addButtonName = dataGridAddButton.ComponentName;
                }
                return addButton;
            }
            set
            {
                addButton = value;
                addButtonName = value;
                // Reading AddButtonsList in the condition rescans the surface and refills
                // dataGridAddButtonsList before the Where lookup runs. An unknown name makes
                // FirstOrDefault return null, which unlinks the button.
                if (!string.IsNullOrEmpty(addButton))
                {
                    if ((dataGridAddButtonsList != null) && (this.AddButtonsList.Length > 0))
                    {
                        this.DataGridAddButton = dataGridAddButtonsList.Where(n => n.ComponentName == addButton).FirstOrDefault();
                    }
                }

                OnPropertyChanged("AddButton");
            }
        }
        #endregion
        #region DataGridRemoveButton
        [WritableValue()]
        [PropertyHidden]
        public SilverDynamicDataGridRemoveButton DataGridRemoveButton
        {
            get { return dataGridRemoveButton; }
            // As with the add button, the handler is detached before being attached again so
            // repeated assignment keeps a single subscription.
            set
            {
                dataGridRemoveButton = value;

                if (dataGridRemoveButton != null)
                {
                    Button button = dataGridRemoveButton.Content as Button;
                    if (button != null)
                    {
                        button.Click -= OnRemoveButtonClick;
                        button.ClickMode = ClickMode.Release;
                        button.Click += OnRemoveButtonClick;
                    }
                }
                base.OnPropertyChanged("DataGridRemoveButton");
            }
        }


        private void OnRemoveButtonClick(object sender, RoutedEventArgs e)
        {
            if (this.GridMode == GridMode.OutputOnly) // This is to handle the case when the remove button is clicked after it is hidden.
                return;
            // The remove button acts on the current selection; RemoveRow ignores its argument,
            // which exists only to match the context menu callback.
            RemoveRow(null);
        }

        private void RemoveRow(ContextMenuItem item)
        {
            // Nothing happens on an empty grid or without a selected row.
            if (this.gridDataSource.Count > 0 && this.TypedContent.SelectedIndex > -1)
            {
                int[] indexes = this.TypedContent.SelectedIndexes;
                List<ReportRow> rowsToRemove = new List<ReportRow>();
                // Rows are collected by index before any removal, because each removal shifts
                // later indexes. With rows 1 and 3 selected, removing row 1 first would move the
                // old row 3 to index 2.
                foreach (int i in indexes)
                {
                    rowsToRemove.Add(this.gridDataSource[i]);
                }
                foreach (ReportRow row in rowsToRemove)
                {
                    this.gridDataSource.Remove(row);
                }
            }
        }

        [PropertyHidden]
        public List<SilverDynamicDataGridRemoveButton> DataGridRemoveButtonsList
        {
            get
            {
                if (dataGridRemoveButtonsList == null)
                    dataGridRemoveButtonsList = new List<SilverDynamicDataGridRemoveButton>();
                return dataGridRemoveButtonsList;
            }
            set
            {
                dataGridRemoveButtonsList = value;
            }
        }
        /// <summary>
        /// Mirrors GetAllAddButtons for remove buttons: the list is cleared and refilled from the
        /// surface on every call.
        /// </summary>
        private string[] GetAllRemoveButtons()
        {
            if (DataGridRemoveButtonsList != null)
            {
                DataGridRemoveButtonsList.Clear();
                if (this.Surface != null)
                {
                    DataGridRemoveButtonsList.AddRange(this.Surface.FilterChildren<SilverDynamicDataGridRemoveButton>());
                }
                return DataGridRemoveButtonsList.Select(d => d.ComponentName).ToArray();
            }
            else
            {
                return null;
            }
        }


        [PropertyHidden]
        public string[] RemoveButtonsList
        {
            get { return GetAllRemoveButtons(); }
        }


        [WritableValue()]

        [PropertyClassification(0, "Remove Button", "Input Data")]
        [SelectStringEditor("RemoveButtonsList", SelectStringEditorType.UserEntry, true)]
        public string RemoveButton
        {
            // Same rules as AddButton: no remove buttons on the surface clears both the stored
            // name and the link, and a linked button's name wins.
            get
            {
                if ((this.RemoveButtonsList == null) || (this.RemoveButtonsList.Length == 0))
                {
                    removeButton = null;
                    this.dataGridRemoveButton = null;
                }
                if (this.dataGridRemoveButton != null)
                {
                    removeButton = dataGridRemoveButton.ComponentName;
                    removeButtonName = dataGridRemoveButton.ComponentName;
                }
                return removeButton;
            }
            set
            {
                removeButton = value;
                removeButtonName = value;
                // As in AddButton, reading RemoveButtonsList refreshes dataGridRemoveButtonsList
                // before the name lookup.
                if (!string.IsNullOrEmpty(removeButton))
                {
                    if ((dataGridRemoveButtonsList != null) && (this.RemoveButtonsList.Length > 0))
                    {
                        this.DataGridRemoveButton = dataGridRemoveButtonsList.Where(n => n.ComponentName == removeButton).FirstOrDefault();
                    }
                }

                OnPropertyChanged("RemoveButton");
            }
        }
        #endregion

        #region Validation and editors

        /// <summary>
        /// Builds on the base issues. Most issues here are Confirm level; the row link conflict in
        /// EditableRows is NoBreak.
        /// </summary>
        public override DecisionsFramework.ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>(base.GetValidationIssues() ?? new ValidationIssue[0]);
            if (this.GridMode != GridMode.OutputOnly && string.IsNullOrEmpty(this.DataName))
                issues.Add(new ValidationIssue(this, "DataName must be specified", "", BreakLevel.Confirm, "DataName"));
            // InputDataName falls back to DataName, so this fires only when both are empty.
            if (string.IsNullOrEmpty(InputDataName))
            {
                issues.Add(new ValidationIssue(this, "Input Data Name must be specified", "", BreakLevel.Confirm, "InputDataName"));
            }
            // A native folder-entity type with actions or preview enabled needs EntityIDField,
            // because the entity actions built for each row take their ID from it.
            if (Type != null && (ShowActions || ShowPreview)
                    && Type is DecisionsNativeType
                    && typeof(AbstractFolderEntity).IsAssignableFrom(TypeUtilities.FindTypeByFullName(((DecisionsNativeType)Type).SilverlightAssemblyQualifiedName)) &&
                    string.IsNullOrEmpty(EntityIDField))
            {
                //Type exists but field hasnt been selected
                issues.Add(new ValidationIssue(this, "Select the entity ID field for the selected type.", null, BreakLevel.Confirm, "EntityIDField"));
            }
            // The URL counts as empty when blank, or when it has no "name=" and is blank after
            // HtmlToAscii.
            if (ShowRowLink && 
                (string.IsNullOrWhiteSpace(LinkUrl) || !LinkUrl.Contains("name=") && string.IsNullOrWhiteSpace(LinkUrl.HtmlToAscii())))
            {
                issues.Add(new ValidationIssue(this, "Link URL cant be empty if Show Row Link is checked", null, BreakLevel.Confirm, "LinkUrl"));
            }
            // Non-output modes need outcome paths to map onto, and at least one of them marked
            // Required or Optional.
            if (GridMode != GridMode.OutputOnly)
            {
                if (OutcomePaths.IsEmpty())
                {
                    issues.Add(new ValidationIssue(OutcomePaths, "No Outcome paths to select", null, BreakLevel.Confirm, "RequiredOnOutputs"));
                    issues.Add(new ValidationIssue(OutcomePaths, "No Outcome paths to select", null, BreakLevel.Confirm, "OptionalOnOutputs"));
                }
                else
                {
                    if (RequiredOnOutputs.IsEmpty() && OptionalOnOutputs.IsEmpty())
                    {
                        issues.Add(new ValidationIssue(RequiredOnOutputs, "You have to select at least one path as Required or Optional.", null, BreakLevel.Confirm, "NotUsedOnOutputs"));
                    }
                }
            }
            if(ShowRowLink && RowLink != RowLinkType.LinkTextColumn && this.GridMode == GridMode.EditableRows)
            {
                issues.Add(new ValidationIssue(this, "Row links cannot be added to existing column in inline editing mode.", string.Empty, BreakLevel.NoBreak, "RowLink"));
            }

            return issues.ToArray();
        }

        /// <summary>
        /// No custom editors are supplied; the result is an empty array.
        /// </summary>
        public EditorInformation[] GetEditors()
        {
            List<EditorInformation> editors = new List<EditorInformation>();

            return editors.ToArray();
        }

        #endregion
    }
}
