/*
 * Carries the grid's data path and runtime behavior. ConsumeData reads the input dictionary and
 * records the preselection. ConsumeDataAsync then builds report rows, link values, entity actions,
 * matched selection IDs and columns on a background thread, and SetupGrid binds them and restores
 * selection on the UI thread. The same file builds the outcome scenarios the form maps, refreshes
 * the field list, and handles the row context menu and the edit dialog. Property changes are
 * pushed onto the grid control here as well.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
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
        /// Searches for all the outcome paths in the form.
        /// </summary>
        public void FillOutcomePaths()
        {
            // The owning form supplies the scenario names. Without a form, outcomePaths and paths
            // keep their previous values.
            ISilverForm form = this.GetProvidedStuff<ISilverForm>();
            if (form == null)
                return;
            bool refresh = false;

            outcomePaths = form.OutboundScenarioNames;
            // Only a change in the number of scenarios refreshes paths and raises the OutcomePaths
            // notice.
            if (this.Paths.Length != form.OutboundScenarioNames.Length)
            {
                refresh = true;
                this.paths = form.OutboundScenarioNames;
            }
            if ((this.outcomePaths.Length >= 0 && refresh))
            {
                this.OnPropertyChanged("OutcomePaths");
            }
        }

        /// <summary>
        /// Runs on every read of Fields. It does nothing until fields has been loaded once, and
        /// clears fields and types when there is no type.
        /// </summary>
        private void UpdateFieldsAndTypes()
        {
            if (fields == null)
                return;

            if (Type == null)
            {
                fields = null;
                fieldTypes = null;
                return;
            }

            // The field recalculation runs on a background thread. The getter that triggered it
            // returns the old array immediately.
            SilverDispatcher.StartSafeThread(delegate
                {
                    HashSet<string> prevSetOfFields = new HashSet<string>(fields);
                    List<string> fieldList = new List<string>();
                    List<string> fieldTypesList = new List<string>();

                    DataDescription[] dataDescriptions;
                    lock (typeLock)
                    {
                        dataDescriptions = DataUtilities.GetDataDescriptionsForType(Type, DataDescriptionType.Properties);
                    }

                    foreach (DataDescription description in dataDescriptions)
                    {
                        // Unlike LoadFields, unresolved or untyped properties are skipped silently
                        // here, with no error dialog.
                        if (description.IsList || description.Type == null)
                        {   // We're skipping collection properties and properties without a type.
                            continue;
                        }
                        DecisionsNativeType nativeType = description.Type as DecisionsNativeType;
                        string fullName = nativeType != null ? nativeType.SilverlightAssemblyQualifiedName
                            : DataStructureService.GetDecisionsTypeFullName(Context, description.Type);

                        if (string.IsNullOrEmpty(fullName))
                        {
                            continue;
                        }
                        fieldList.Add(description.Name);

                        fieldTypesList.Add(fullName);

                    }
                    // Fields are pushed only when names were added or removed, or when FieldTypes
                    // is empty. A reorder or a type change with the same names pushes nothing.
                    var newSetOfFields = new HashSet<string>(fieldList);
                    // If we added or removed properties that changed the fields.
                    if (newSetOfFields.Except(prevSetOfFields).Any() || prevSetOfFields.Except(newSetOfFields).Any() || this.fieldTypes == null ||
                        this.fieldTypes.Length == 0)
                    {
                        // Assignment happens on the UI thread through Send, and raises the Fields
                        // and FieldTypes notices there.
                        SilverDispatcher.Send(delegate
                        {
                            Fields = fieldList.ToArray();
                            FieldTypes = fieldTypesList.ToArray();
                        });
                    }
                });
        }

        private string GetTypeFullName(DecisionsType type)
        {
            return DataStructureService.GetDecisionsTypeFullName(Context, type);
        }

        public void SetDisplayFields()
        {
            if (Type != null)
            {
                // LoadFields runs off the UI thread, and nothing runs without a type.
                SilverDispatcher.StartSafeThread(new Action(LoadFields));
            }
        }

        private void SetFields(string[] fields, GridColumn[] columns, string[] fieldTypes)
        {
            Fields = fields;
            FieldTypes = fieldTypes;
            Columns = columns;
            UpdateGridColumns();
        }

        /// <summary>
        /// Appends one report column per grid column to reportColumns without clearing it.
        /// ConsumeData replaces reportColumns with a fresh list before the background pass calls
        /// this.
        /// </summary>
        private void UpdateGridColumns()
        {
            if (Columns != null && Columns.Length > 0)
            {
                foreach (GridColumn column in Columns)
                {
                    ReportColumnInfo reportColumn = new ReportColumnInfo();
                    reportColumn.Title = column.Title;
                    reportColumn.FieldName = column.FieldName;
                    reportColumn.Width = 100;
                    reportColumn.FullTypeName = column.FullTypeName;
                    reportColumn.AllowGroup = column.CanGroup;
                    reportColumn.AllowSort = column.CanSort;
                    reportColumn.SortingOrder = column.OrderBy;
                    // Width is set twice; the column's own width is what remains.
                    reportColumn.Width = column.Width;
                    reportColumn.IsHidden = false;
                    reportColumn.IsVisible = column.IsVisible;
                    reportColumn.Alignment = RowTextAlignment;
                    reportColumn.DateTimeFormat = column.DateTimeFormat;
                    reportColumn.NumberFormat = column.NumericFormat;
                    reportColumn.AllowEdit = !column.IsReadOnly;

                    reportColumn.CustomReportColumnRenderer = typeof(SilverDynamicDataGridColumnRenderer).AssemblyQualifiedName;
                    reportColumns.Add(reportColumn);
                }
            }
        }

        /// <summary>
        /// Returns null in OutputOnly mode, without a DataName or without a type, so no outputs are
        /// mapped.
        /// </summary>
        public OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                if (this.GridMode == GridMode.OutputOnly || string.IsNullOrWhiteSpace(DataName) || Type == null)
                    return null;

                // Every mode except SelectSingle outputs a list.
                bool multiple = this.GridMode != GridMode.SelectSingle;



                DataDescription selectedDest = new DataDescription(Type, this.DataName, multiple);

                List<OutcomeScenarioData> list = new List<OutcomeScenarioData>();

                // Go over the required list and add all the data.
                foreach (string name in this.RequiredOnOutputs ?? new string[0])
                {
                    list.Add(new OutcomeScenarioData(name, selectedDest));
                }

                // Go over the optional list and add all the data into the optional list, unless we already added it to the required list.
                selectedDest = new DataDescription(Type, this.DataName, multiple, true);

                foreach (string name in (OptionalOnOutputs ?? new string[0]).Except(RequiredOnOutputs ?? new string[0]))
                {
                    list.Add(new OutcomeScenarioData(name, selectedDest));
                }

                // SelectWithInlineEdit adds a single optional DataName_Selected output to every
                // scenario, matching the key ProduceData writes.
                if (GridMode == GridMode.SelectWithInlineEdit)
                {
                    foreach (OutcomeScenarioData dest in list)
                    {
                        dest.OutputData = (dest.OutputData ?? new DataDescription[0]).Concat(new DataDescription[] { new DataDescription(Type, this.DataName + "_Selected", false, true) }).ToArray();
                    }
                }
                return list.ToArray();
            }
        }

        public override void Initialize()
        {
            base.Initialize();

            this.TypedContent.GridStyleKey = "SilverDataGrid";

            // In the designer selection is hidden. Handlers and grid settings are applied only at
            // runtime.
            if (base.IsInDesignMode)
            {
                ((SilverGridView)this.TypedContent).HideSelection = true;
            }
            else if (base.IsInRuntimeMode)
            {
                UpdateGridSelectionMode(GridMode, PreviewMode);

                this.TypedContent.ShowRowActions = ShowActions;

                this.TypedContent.SelectedRowChanged += new Action<Welnotec.Controls.ReportDesigner.ReportRowItem>(this.OnSelectedRowChanged);
                this.TypedContent.MouseRightButtonUp += new MouseButtonEventHandler(this.OnMouseRightButtonUp);
            }
        }

        private void OnSelectedRowChanged(ReportRowItem item)
        {
            // The form event goes out first; the context menu then opens in the two editing modes.
            SilverFormEvents.RaiseSilverFormEvents(this, SilverFormEvents.SelectionChanged);
            if (this.GridMode == GridMode.SelectWithPopupEdit || this.GridMode == GridMode.EditableRows)
            {
                ShowRowContextMenu(item);
            }
        }

        private void OnMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.GridMode == GridMode.SelectWithPopupEdit || this.GridMode == GridMode.EditableRows)
            {
                // The row comes from the clicked element's DataContext. A click outside a row
                // gives null, and ShowRowContextMenu then hides the menu.
                FrameworkElement element = e.OriginalSource as FrameworkElement;
                if (element != null)
                {
                    ReportRowItem item = element.DataContext as ReportRowItem;
                    ShowRowContextMenu(item);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// The menu appears only for exactly one selected row, anchored beside that row. No item,
        /// another selection count, or an unresolvable row position hides or skips it.
        /// </summary>
        private void ShowRowContextMenu(ReportRowItem item)
        {
            if (item == null)
            {
                ContextMenuView.HideMenu();
                return;
            }
            if (this.TypedContent.SelectedItems != null && this.TypedContent.SelectedItems.Count != 1)
            {
                ContextMenuView.HideMenu();
                return;
            }
            // The row element is found through the cell of the first visible column in display
            // order.
            DataGridColumn column = this.TypedContent.Columns.OrderBy(c => c.DisplayIndex).Where(c => c.Visibility == Visibility.Visible).FirstOrDefault();

            GlobalRelativePoint point = null;
            if (column != null)
            {
                DataGridRow row = null;
                try
                {
                    // GetCellContent can fail or return null for rows not currently realized. Any
                    // exception counts as no row, and no menu is shown.
                    row = (DataGridRow)column.GetCellContent(item).GetVisualAncestors().Where(d => d is DataGridRow).FirstOrDefault();
                }
                catch
                {
                    row = null;
                }
                if (row != null)
                {
                    GlobalRectangle rect = new GlobalRectangle(row);
                    rect.Clip = new GlobalRectangle(this.TypedContent);
                    point = new GlobalRelativePoint(rect, Double.NaN, Double.NaN, 0, Double.NaN);
                }
            }

            if (point == null)
                return;

            ContextMenuItem deleteAction = new ContextMenuItem("Delete", RemoveRow);
            ContextMenuItem editAction = new ContextMenuItem("Edit", EditRow);

            ContextMenuItem[] actions = null;
            // SelectWithPopupEdit offers Edit and Delete. EditableRows offers Delete only when
            // ShowDeleteAction is set. Other modes get no menu.
            if(this.GridMode == GridMode.SelectWithPopupEdit)
                actions = new ContextMenuItem[] { editAction, deleteAction };
            else if (this.GridMode == GridMode.EditableRows && this.ShowDeleteAction)
                actions = new ContextMenuItem[] { deleteAction };

            if (actions == null || !actions.Any())
                return;

            ContextMenuView menu = new ContextMenuView(actions);
            menu.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            menu.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            menu.HasTitle = false;
            menu.Highlighted = true;
            menu.HasIcons = false;
            menu.AutoCloseMenu = true;
            menu.AutoHideMenu = true;
            menu.StickTo = point;
            menu.HasLeftConnector = true;
            menu.Show();
        }

        /// <summary>
        /// Opens the dialog on the row's original object with no callback, so edits land on that
        /// object directly. When the dialog closes, each visible column's value is copied back into
        /// the grid cell so the display matches.
        /// </summary>
        private void EditRow(ContextMenuItem menuItem)
        {
            var rowItem = TypedContent.SelectedItem as ReportRowItem;
            if (rowItem != null)
            {
                object dataRowValue = rowItem.GetValue<object>("RowValue");
                if (dataRowValue != null)
                {
                    var visibleColumns = columns.Where(column => column.IsVisible && TypeUtilities.FindTypeByFullName(column.FullTypeName) != null).Select(column => column.FieldName).ToArray();
                    var window = new EditRowDialog(null, dataRowValue, visibleColumns);
                    window.WindowTitle = "Edit Row";
                    window.Closed += delegate
                    {
                        foreach (var column in visibleColumns)
                        {
                            try
                            {
                                object value = null;
                                if (dataRowValue is DynamicObject)
                                {
                                    // For dynamic objects the value comes from the Data pair with
                                    // the same name; a missing pair gives null.
                                    var pair = ((DynamicObject)dataRowValue).Data.EmptyIfNull().FirstOrDefault(dp => dp != null && dp.Name == column);
                                    value = pair == null ? null : pair.OutputValue;
                                }
                                else
                                    value = dataRowValue.GetValue<object>(column);
                                rowItem.SetValue(column, value);
                            }
                            catch
                            {
                                //some types won't convert to string correctly.  Not much we can do about it, so we will just not update it.
                            }
                        }
                    };
                    window.Show();
                }
            }
        }

        /// <summary>
        /// A missing key, or a value that is not enumerable, becomes an empty row set, which clears
        /// the grid.
        /// </summary>
        public void ConsumeData(IDictionary<string, object> data)
        {
            IEnumerable rows = data != null && !string.IsNullOrWhiteSpace(InputDataName) && data.ContainsKey(InputDataName) ? data[InputDataName] as IEnumerable : null;
            if (rows == null)
            {
                rows = new object[0];
            }
            // Preselection data is replaced only when its key is present. SelectSingle wraps its
            // one value in an array so both modes are matched the same way, and other modes get an
            // empty array.
            if (!SelectAll)
            {
                if (data != null && !string.IsNullOrWhiteSpace(SelectedItemDataName) && data.ContainsKey(SelectedItemDataName))
                {
                    if (this.GridMode == GridMode.SelectMultiple)
                        SelectedRowsData = data[SelectedItemDataName] as IEnumerable;
                    else if (this.GridMode == GridMode.SelectSingle)
                        SelectedRowsData = new object[] { data[SelectedItemDataName] };
                    else
                        SelectedRowsData = new object[0];
                }
            }

            // reportColumns is replaced before the background pass, which appends all columns for
            // this load to the new list.
            this.reportColumns = new List<ReportColumnInfo>();

            SilverDispatcher.StartSafeThread<IEnumerable>(ConsumeDataAsync, rows);
        }

        /// <summary>
        /// Builds one ReportRow per input object in input order. Row IDs run from 0 and are also
        /// what SelectedRowIds holds for SetupGrid.
        /// </summary>
        private void ConsumeDataAsync(IEnumerable rows)
        {
            List<ReportRow> newGridData = new List<ReportRow>();
            DataDescription[] dataDescriptions = null;
            lock (asyncLock)
            {
                dataDescriptions = DataUtilities.GetDataDescriptionsForType(Type, DataDescriptionType.Properties);
            }
            int rowId = 0;

            foreach (object obj in rows)
            {
                ReportRow row = new ReportRow();
                List<DataPair> rowData = new List<DataPair>();

                #region Add The Data Pair

                foreach (DataDescription description in dataDescriptions)
                {
                    DataPair dataPair = new DataPair();
                    dataPair.Name = description.Name;
                    dataPair.OutputValue = DataUtilities.GetValue(obj, description.Name);

                    rowData.Add(dataPair);
                }

                DataPair currentRowDescription = new DataPair();
                currentRowDescription.Name = "RowValue";
                currentRowDescription.OutputValue = obj;
                // The RowValue pair keeps the source object so ProduceData and EditRow can return
                // or edit it.
                rowData.Add(currentRowDescription);

                #endregion

                #region Add row Link
                if (ShowRowLink)
                {
                    DataPair linkPair = new DataPair() { Name = "__RowLink" };

                    // The link URL is merged from this row's values. If two pairs share a name,
                    // the first one wins.
                    Dictionary<string, object> rowDictionary = new Dictionary<string, object>();
                    foreach (DataPair pair in rowData)
                    {
                        if (pair == null || string.IsNullOrWhiteSpace(pair.Name))
                            continue;
                        if (!rowDictionary.ContainsKey(pair.Name))
                            rowDictionary.Add(pair.Name, pair.OutputValue);
                    }
                    string url = MergeDataUtility.GetRawMergedString(LinkUrl, rowDictionary, true);
                    // The merged text is reduced to plain text, trimmed, and stripped of zero
                    // width spaces. A result that is still blank stores null, and UpdateLinkColumn
                    // skips it.
                    url = url.GetAsciiText();
                    if (!string.IsNullOrEmpty(url))
                    {
                        //could have been whitespace
                        url = url.Trim();
                        if (zwsString == null)
                            zwsString = new string(ZWS, 1);
                        url = url.Replace(zwsString, string.Empty);
                    }
                    if (string.IsNullOrWhiteSpace(url))
                        linkPair.OutputValue = null;
                    else
                        linkPair.OutputValue = url;

                    rowData.Add(linkPair);
                } 
                #endregion

                row.Data = rowData.ToArray();

                // Add Entity IDField.
                if (!string.IsNullOrWhiteSpace(EntityIDField) && Type is DecisionsNativeType)
                {
                    object entityIDValue = DataUtilities.GetValue(obj, EntityIDField, false, true);

                    var outcome = new EntityReportAction();

                    outcome.EntityID = string.Format("{0}", entityIDValue);
                    outcome.EntityTypeName = ((DecisionsNativeType)Type).FullName;

                    row.EntityActions = new[] { outcome };
                }

                newGridData.Add(row);
                if (!SelectAll && SelectedRowsData != null)
                {
                    // SelectSingle stops looking once a match is recorded; SelectMultiple checks
                    // every row.
                    if ((this.GridMode == GridMode.SelectSingle && SelectedRowIds.Count == 0)
                        || this.GridMode == GridMode.SelectMultiple)
                    {
                        foreach (object item in SelectedRowsData)
                        {
                            //do compare
                            bool allMatched = true;
                            foreach (string rowColumnName in dataDescriptions.Select(s => s.Name))
                            {
                                var pair = row.Data.FirstOrDefault(s => s.Name == rowColumnName);
                                object rowColumnValue = pair.OutputValue;
                                object itemColumnValue = DataUtilities.GetValue(item, rowColumnName);
                                // Two values match when both are null, or when their ToString
                                // forms are equal ignoring case. Example: a row Id of 5 matches an
                                // item Id of "5", but null does not match "".
                                if ( !(itemColumnValue == null && rowColumnValue == null) &&
                                    !(itemColumnValue != null && rowColumnValue != null && itemColumnValue.ToString().Equals(rowColumnValue.ToString(), StringComparison.OrdinalIgnoreCase)))
                                {
                                    allMatched = false;
                                    break;
                                }
                            }
                            if (allMatched)
                            {
                                SelectedRowIds.Add(rowId);
                            }
                        }
                    }
                }
                row.RowId = rowId;
                rowId++;
            }

            UpdateGridColumns();

            // A link column is added when row links are on, except in EditableRows where only the
            // LinkTextColumn type is allowed.
            if (ShowRowLink && (this.GridMode != GridMode.EditableRows || RowLink == RowLinkType.LinkTextColumn))
            {
                ReportColumnInfo linkCol = new ReportColumnInfo();
                linkCol.Title = "";
                linkCol.FieldName = "__RowLink";
                linkCol.Width = 100;
                linkCol.FullTypeName = typeof(string).FullName;
                linkCol.AllowGroup = true;
                linkCol.AllowSort = true;
                linkCol.SortingOrder = SortOrder.None;
                // The column is inserted first. It is visible, and itself a link, only for
                // LinkTextColumn; otherwise it just carries the URL for the other columns.
                linkCol.IsHidden = RowLink != RowLinkType.LinkTextColumn;
                linkCol.IsVisible = !linkCol.IsHidden;
                linkCol.IsLink = linkCol.IsVisible;
                linkCol.Alignment = RowTextAlignment;
                linkCol.CustomReportColumnRenderer = typeof(SilverDynamicDataGridColumnRenderer).FullName;
                reportColumns.Insert(0, linkCol);

                UpdateLinkColumn(linkCol, newGridData);
                switch (RowLink)
                {
                    case RowLinkType.FirstColumn:
                        // The link column is hidden for FirstColumn, so the first visible column
                        // is the first data column.
                        ReportColumnInfo firstCol = reportColumns.First(c => c.IsVisible);
                        firstCol.IsLink = true;
                        break;
                    case RowLinkType.LastColumn:
                        ReportColumnInfo lastCol = reportColumns.Last(c => c.IsVisible);
                        lastCol.IsLink = true;
                        break;
                    case RowLinkType.AllColumns:
                        foreach (ReportColumnInfo col in reportColumns.Where(c => c.IsVisible))
                        {
                            col.IsLink = true;
                        }
                        break;
                    case RowLinkType.LinkTextColumn:
                    case RowLinkType.NonLinkColumn:
                        break;
                }
            }



            // The hidden RowValue column is added last so every grid row keeps its source object,
            // which is read back by the name RowValue.
            reportColumns.Add(new ReportColumnInfo
            {
                Title = "RowValue",
                FieldName = "RowValue",
                IsHidden = true,
                IsVisible = false,
                FullTypeName = typeof(object).FullName,
                AllowGroup = false,
                AllowSort = false,
                SortingOrder = SortOrder.None,
                NumberFormat = NumberFormat.Number,
            });

            // Binding must happen on the UI thread, so the columns and rows are handed over
            // through SafeSend.
            SilverDispatcher.SafeSend<ReportColumnInfo[], List<ReportRow>>(SetupGrid, this.reportColumns.ToArray(), newGridData);
        }

        /// <summary>
        /// Rewrites each row's link value in place. LinkTextColumn gets the absolute URL, the "|^|"
        /// separator, then the merged link text; other types get the absolute URL alone. Blank URLs
        /// are left unchanged.
        /// </summary>
        private void UpdateLinkColumn(ReportColumnInfo col, List<ReportRow> rows)
        {
            foreach (ReportRow row in rows)
            {
                DataPair[] data = row.Data;

                DataPair urlProp = data.FirstOrDefault(d => string.Compare(d.Name, "__RowLink", StringComparison.OrdinalIgnoreCase) == 0);
                DataPair colOut = data.FirstOrDefault(d => string.Compare(d.Name, col.FieldName, StringComparison.OrdinalIgnoreCase) == 0);
                if (urlProp != null && colOut != null)
                {
                    string url = urlProp.OutputValue as string;
                    if (string.IsNullOrWhiteSpace(url))
                    {
                        continue;
                    }
                    if (RowLink == RowLinkType.LinkTextColumn)
                    {
                        string linkText;
                        Dictionary<string, object> rowDictionary = new Dictionary<string, object>();
                        foreach (DataPair pair in data)
                        {
                            if (!rowDictionary.ContainsKey(pair.Name))
                                rowDictionary.Add(pair.Name, pair.OutputValue);
                        }
                        linkText = MergeDataUtility.GetRawMergedString(LinkText, rowDictionary, true);
                        linkText = linkText.GetAsciiText();
                        url = EnsureAbsoluteUrl(url);
                        urlProp.OutputValue = string.Format("{0}{1}{2}", url, "|^|", linkText);
                    }
                    else
                    {
                        urlProp.OutputValue = EnsureAbsoluteUrl(url);
                    }
                }
            }
        }

        private string EnsureAbsoluteUrl(string url)
        {
            bool updated;
            return EnsureAbsoluteUrl(url, out updated);
        }

        private string EnsureAbsoluteUrl(string url, out bool updated)
        {
            if (url == null)
                updated = false;
            else
            {
                if (string.IsNullOrWhiteSpace(url))
                {
                    updated = true;
                    return null;
                }
                string trimmed = url.Trim();
                if (string.Compare(trimmed, url, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    url = trimmed;
                    updated = true;
                }
                bool absolute = url.IndexOf("http://", StringComparison.OrdinalIgnoreCase) == 0
                                || url.IndexOf("https://", StringComparison.OrdinalIgnoreCase) == 0;
                if (absolute)
                    updated = false;
                else
                {
                    url = "http://" + url;
                    updated = true;
                }
            }

            return url;
        }

        private void SetupGrid(ReportColumnInfo[] columns, IEnumerable<ReportRow> rows)
        {
            // A new collection replaces the previous one. AddRow and RemoveRow act on this same
            // collection, so their changes reach the bound grid.
            this.gridDataSource = new ObservableCollection<ReportRow>(rows);

            this.TypedContent.InitializeGrid(columns, this.gridDataSource, null);

            if (this.SelectAll)
                this.TypedContent.SelectAll();
            else
            {
                if (this.TypedContent.CollectionView != null)
                {
                    if (SelectedRowIds != null && SelectedRowIds.Count > 0)
                    {
                        foreach(int rowId in SelectedRowIds)
                        {
                            // Selected rows are found in the collection view by RowId, the index
                            // assigned in ConsumeDataAsync. Multi-select adds to SelectedItems,
                            // while single select keeps the last match.
                            var rowItem = ((IEnumerable)this.TypedContent.CollectionView).OfType<ReportRowItem>().Where(item => item.RowId == rowId).FirstOrDefault();
                            if (rowItem != null)
                            {
                                if (this.TypedContent.AllowMultipleSelection)
                                    this.TypedContent.SelectedItems.Add(rowItem);
                                else
                                    this.TypedContent.SelectedItem = rowItem;
                            }
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Maps the mode onto the grid control's flags. Selection is hidden only in OutputOnly with
        /// no preview, and linked add and remove buttons are disabled in OutputOnly.
        /// </summary>
        private void UpdateGridSelectionMode(GridMode gridMode, Welnotec.Controls.ReportDesigner.PreviewDisplayMode previewMode)
        {
            if (this.TypedContent == null)
                return;

            this.TypedContent.IsInlineEditing = gridMode == GridMode.EditableRows;
            this.TypedContent.HideSelection = gridMode == GridMode.OutputOnly && previewMode == Welnotec.Controls.ReportDesigner.PreviewDisplayMode.None;
            this.TypedContent.AllowMultipleSelection = gridMode == GridMode.SelectMultiple;
            this.TypedContent.AllowGroupActions = gridMode == GridMode.SelectMultiple;
            this.TypedContent.ShowContextMenuActions = ShowRowActions;
            this.TypedContent.PreviewMode = ShowPreview ? PreviewMode : Welnotec.Controls.ReportDesigner.PreviewDisplayMode.None;
            if (gridMode == GridMode.OutputOnly)
            {
                if (DataGridAddButton != null)
                    DataGridAddButton.IsEnabled = false;
                if (DataGridRemoveButton != null)
                    DataGridRemoveButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// ShowPreview is handled by the first branch, which updates only the preview mode. A
        /// change to GridMode, PreviewMode or ShowRowActions reapplies all of the mode's grid
        /// flags.
        /// </summary>
        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);

            if (e.PropertyName == "ShowPreview")
            {
                this.TypedContent.PreviewMode = ShowPreview ? PreviewMode : Welnotec.Controls.ReportDesigner.PreviewDisplayMode.None;
            }
            else if (e.PropertyName == "ShowActions")
            {
                this.TypedContent.ShowRowActions = ShowActions;
            }
            else if (e.PropertyName == "GridMode" || e.PropertyName == "PreviewMode" || e.PropertyName == "ShowPreview" || e.PropertyName == "ShowRowActions")
                UpdateGridSelectionMode(this.GridMode, PreviewMode);

        }
    }
}
