/*
 * Shows report rows in a data grid and attaches entity actions, previews and aggregated summaries
 * to them. InitializeGrid builds one column per ReportColumnInfo, wraps the rows in a
 * ReportRowDataSource, and applies grouping, sorting and filters inside one DeferRefresh. A
 * selection change restarts a 250 ms timer; the tick loads actions through RefreshPreview, and
 * ShowReportRowActions receives them, fills the row item and updates links, menus and previews.
 * The effective PreviewMode combines the configured mode, a tooltip mode forced when the grid gets
 * too short, and group-action display; UpdatePreviewControls swaps the preview controls only when
 * that effective mode changes. Group headers and the totals row read their values from
 * Aggregations, looked up by each group's path of names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using NorbeTix.UI;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.DataGrid;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Themes;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.Utilities;
using DecisionsFramework.Utilities.Data;
using System.Windows.Data;
using System.Collections;
using System.Collections.Specialized;
using NorbeTix.UI.Controls.Charting;
using DecisionsFramework.Design.Report;
using DecisionsFramework.Design.Report.Matrix;
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.Design.Report.SubcalcFields;
using System.Windows.Navigation;
using NorbeTix.UI.Actions;
using DecisionsFramework.SL;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Globalization;

namespace Welnotec.Controls.ReportDesigner {
    /// <summary>
    /// The inner DataGrid is the field grid, loaded by InitializeComponent; most handlers below
    /// work on it directly rather than on the base view.
    /// </summary>
    public class ReportGridView : SilverGridView {
        /// <summary>
        /// Creates the selection debounce timer and sets the defaults: ElementMenu preview, row
        /// actions shown, context-menu actions on. rowMinHeight is read from the theme once here,
        /// so later theme changes don't reach rows built afterwards.
        /// </summary>
        public ReportGridView() {
            InitializeComponent();

            // HandleItemsSelection restarts this timer, so actions load only after 250 ms with no
            // new selection. Arrowing through five rows within a second therefore triggers one
            // load, for the last row.
            delayedSelectionTimer = new System.Windows.Threading.DispatcherTimer();
            delayedSelectionTimer.Interval = TimeSpan.FromMilliseconds(250);
            delayedSelectionTimer.Tick += new EventHandler(OnHandleItemsSectionTimeEllapsed);

            // Hands the inner DataGrid to the Grid property, which UpdateStyleKey and
            // GetViewColumns read.
            Grid = grid;
            previewMode = PreviewDisplayMode.ElementMenu;
            showActions = true;
            rowActionsLoader = new ReportRowsActionsLoader();
            this.MouseRightButtonDown += new System.Windows.Input.MouseButtonEventHandler(OnMouseRightButtonDown);
            this.MouseRightButtonUp += new System.Windows.Input.MouseButtonEventHandler(OnMouseRightButtonUp);
            ShowContextMenuActions = true;
            rowMinHeight = RowMinHeight;
        }

        #region Events

        /// <summary>
        /// Raised from the timer tick with SelectedItem as ReportRowItem, so handlers get null when
        /// nothing is selected or the item is of another type.
        /// </summary>
        public event Action<ReportRowItem> SelectedRowChanged;
        /// <summary>
        /// Raised only for right-button releases that the row context menu did not handle; the
        /// sender passed is the inner grid.
        /// </summary>
        public event MouseButtonEventHandler GridMouseRightButtonUp;
        public event MouseButtonEventHandler GridMouseLeftButtonDown;

        /// <summary>
        /// When set and more than one item is selected, RefreshPreview calls this instead of the
        /// row actions loader.
        /// </summary>
        public event Action LoadGroupActions;

        #endregion

        #region Context Menu Row Selection
        /// <summary>
        /// Remembers the row under the right-button press, but only if it already has entity
        /// actions. The release handler opens a menu only when it lands on this same item, so a
        /// press on one row and a release on another opens nothing.
        /// </summary>
        void OnMouseRightButtonDown(object sender, MouseButtonEventArgs e) {
            // Cleared first so a press on an empty area can't match a row remembered from an
            // earlier press.
            mouseRightButtonDownRow = null;

            FrameworkElement fromObject = e.OriginalSource as FrameworkElement;
            if (fromObject != null) {
                var item = fromObject.DataContext as ReportRowItem;
                if (item != null && item.EntityActions != null && item.EntityActions.Length != 0) {
                    mouseRightButtonDownRow = item;
                    // Consuming the press keeps it from bubbling further while a menu may follow
                    // on release.
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Opens the row context menu when group actions are off and context-menu actions are on.
        /// Otherwise, or when the release doesn't match the pressed row, the event goes on to
        /// GridMouseRightButtonUp listeners.
        /// </summary>
        void OnMouseRightButtonUp(object sender, MouseButtonEventArgs e) {
            if (!AllowGroupActions && ShowContextMenuActions) {
                FrameworkElement fromObject = e.OriginalSource as FrameworkElement;
                if (fromObject != null) {
                    var row = this.GetDataGridRowForMouse(e);

                    var item = fromObject.DataContext as ReportRowItem;
                    if (item != null && mouseRightButtonDownRow == item) {
                        if (item.EntityActions == null || item.EntityActions.Length == 0)
                            return;

                        // Only one row menu is kept; a menu still open for another row is hidden
                        // before the new one is built.
                        if (rowContextMenu != null && rowContextMenu.IsShown)
                            rowContextMenu.Hide();

                        // The anchor is moved vertically to the row's middle. With a 30-pixel row
                        // and a SourcePoint.Y of 22, moveToCenter is 15 - 22 = -7, so the anchor
                        // moves up by 7.
                        rowGlobalPoint = new GlobalPoint(e);
                        if (row != null) {
                            var rowCenter = row.ActualHeight / 2;
                            var mousePositionY = rowGlobalPoint.SourcePoint.Y;
                            var moveToCenter = rowCenter - mousePositionY;

                            rowGlobalPoint.Offset(0, moveToCenter);
                        }

                        // The menu row is kept so the hidden handler can restore its brushes, and
                        // so collection changes and later action loads can find the menu's entity.
                        currentContextRowItem = item;
                        ShowRowContextMenu();

                        e.Handled = true;
                    }
                }
            }

            // Reset on every release, so the next menu needs a fresh press.
            mouseRightButtonDownRow = null;

            // Listeners see only releases the menu did not consume.
            if (!e.Handled) {
                if (GridMouseRightButtonUp != null) GridMouseRightButtonUp(grid, e);
            }
        }

        /// <summary>
        /// The row captured by the last right-button press; null means no menu is pending.
        /// </summary>
        ReportRowItem mouseRightButtonDownRow = null;

        /// <summary>
        /// Pushes the selected colours onto the row so it looks selected while its menu is open;
        /// OnRowContextMenuHidden pops them again. The menu opens with a single placeholder that
        /// reads "loading actions..." and hands the loader the row, folder, action filters and this
        /// grid.
        /// </summary>
        void ShowRowContextMenu() {
            currentContextRowItem.Brushes.PushNormalBrushes(currentContextRowItem.Brushes.SelectedForeground, currentContextRowItem.Brushes.SelectedBackground);

            rowContextMenu = new ContextMenuView(new ContextMenuPlaceholderItem[] { new ContextMenuPlaceholderItem(new ReportRowContextMenuLoader(currentContextRowItem, folderId, FilterRowActions, ActionCategoriesToShow, FilterRowActionsByName, ActionsToShow, this), "loading actions...") });
            rowContextMenu.StickTo = rowGlobalPoint;
            rowContextMenu.HasLeftConnector = true;
            rowContextMenu.HorizontalAlignment = HorizontalAlignment.Left;
            rowContextMenu.VerticalAlignment = VerticalAlignment.Center;
            rowContextMenu.AutoCloseMenu = true;
            rowContextMenu.AutoHideMenu = true;

            // Removing before adding keeps exactly one subscription to the hidden event.
            rowContextMenu.MenuHidden -= OnRowContextMenuHidden;
            rowContextMenu.MenuHidden += OnRowContextMenuHidden;

            rowContextMenu.Show();
        }

        /// <summary>
        /// Restores the row's normal brushes and clears currentContextRowItem. That null is what
        /// OnViewCollectionChanged and ShowReportRowActions test before touching the row menu.
        /// </summary>
        void OnRowContextMenuHidden(object sender, EventArgs e) {
            if (currentContextRowItem != null) {
                currentContextRowItem.Brushes.PopNormalBrushes();
                currentContextRowItem = null;
            }
        }

        /// <summary>
        /// The open row menu, its anchor point and its row; all three are set together in the
        /// right-button release handler.
        /// </summary>
        ContextMenuView rowContextMenu;
        GlobalPoint rowGlobalPoint;
        ReportRowItem currentContextRowItem;
        #endregion

        #region Grid Initialization

        /// <summary>
        /// When set, builds the column for every descriptor that names a custom renderer, in place
        /// of DefaultCustomColumnBuilder. Returning null makes BuildReportColumn fall back to a
        /// standard ReportColumn.
        /// </summary>
        public Func<ReportColumnInfo, ReportCustomColumn> CustomColumnBuilder { get; set; }

        /// <summary>
        /// Resets the base grid and then builds, per descriptor, a column with a header, width,
        /// two-way binding, converter, sort and visibility flags, and read-only rules. A null array
        /// leaves only the base reset, and IsInitialized keeps its previous value.
        /// </summary>
        public void InitializeGrid(ReportColumnInfo[] columns) {
            base.InitializeGrid();
            if (columns == null) return;

            ISilverContext silverContext = this.GetProvidedStuff<ISilverContext>();
            // In the designer, titles are shown as entered; elsewhere each title goes through the
            // translation service.
            bool isInDesignTool = silverContext != null && silverContext.IsDesigner;

            foreach (var column in columns) {
                DataGridBoundColumn gridColumn = BuildReportColumn(column, isInDesignTool);
                if (gridColumn != null) {
                    string columnName = column.Title;
                    if (!isInDesignTool) columnName = LocalServicesHelper.TranslationService.GetTranslation(columnName);

                    gridColumn.Header = columnName;
                    gridColumn.Width = GetReportColumnWidth(column, ColumnsFillEntireWidth);
                    // FallbackValue shows the field name when the path can't be resolved.
                    // ConverterParameter gives the converter the whole descriptor, and culture and
                    // format come from the two helpers below.
                    gridColumn.Binding = new System.Windows.Data.Binding() {
                        Path = new PropertyPath(column.FieldName),
                        Mode = BindingMode.TwoWay,
                        FallbackValue = column.FieldName,
                        ConverterParameter = column,
                        ConverterCulture = GetReportColumnInfoCulture(column),
                        StringFormat = GetReportColumnInfoFormatString(column)
                    };

                    // A converter is attached only when ColumnValueConverterBuilder returns one
                    // for this column.
                    var converter = ColumnValueConverterBuilder.GetColumnConverter(column);
                    if (converter != null)
                        gridColumn.Binding.Converter = converter;

                    gridColumn.CanUserSort = !ignoreColumnSortSetting && column.AllowSort;
                    // With ignoreColumnVisibilitySetting every column shows. Otherwise a column is
                    // collapsed when IsVisible is false or IsHidden is true; IsVisible true with
                    // IsHidden true still collapses it.
                    gridColumn.Visibility = ignoreColumnVisibilitySetting ? Visibility.Visible : (!column.IsVisible ? Visibility.Collapsed : (column.IsHidden ? Visibility.Collapsed : Visibility.Visible));

                    string typeFullName = column.FullTypeName;
                    bool columnIsEnum = false;

                    // Resolves the CLR type to get its assembly-qualified name and whether it is
                    // an enum; Nullable<T> is unwrapped, so an int? column counts as Int32. If the
                    // lookup or unwrapping throws, the plain FullTypeName is kept and columnIsEnum
                    // stays false.
                    try {
                        Type colType = TypeUtilities.FindTypeByFullName(column.FullTypeName);
                        if (colType.IsNullable())
                            colType = Nullable.GetUnderlyingType(colType);

                        typeFullName = colType.AssemblyQualifiedName;
                        columnIsEnum = colType.IsEnum;
                    }
                    catch {
                        typeFullName = column.FullTypeName;
                    }

                    // With inline editing on, only enums and the listed types stay editable:
                    // string, bool, the integer types, Single, Double and DateTime. Each prefix
                    // ends in a comma, which follows the type name in an assembly-qualified name,
                    // so a Decimal column, for one, stays read-only.
                    if (IsInlineEditing) {
                        gridColumn.IsReadOnly = (!columnIsEnum && !typeFullName.StartsWith("System.String,")
                            && !typeFullName.StartsWith("System.Boolean,")
                            && !typeFullName.StartsWith("System.Int64,")
                            && !typeFullName.StartsWith("System.Int32,")
                            && !typeFullName.StartsWith("System.Int16,")
                            && !typeFullName.StartsWith("System.Byte,")
                            && !typeFullName.StartsWith("System.UInt64,")
                            && !typeFullName.StartsWith("System.UInt32,")
                            && !typeFullName.StartsWith("System.UInt16,")
                            && !typeFullName.StartsWith("System.Single,")
                            && !typeFullName.StartsWith("System.Double,")
                            && !typeFullName.StartsWith("System.DateTime,"));
                    }
                    else if (gridColumn is ISilverDataGridEditableColumn) {
                        ((ISilverDataGridEditableColumn)gridColumn).AllowEdit = false;

                    }
                    else
                        gridColumn.IsReadOnly = true;

                    // Columns are appended in descriptor order, so array order becomes the initial
                    // display order.
                    this.Columns.Add(gridColumn);
                }
            }

            // Set only after every column has been added.
            IsInitialized = true;
        }

        /// <summary>
        /// Date and time types take their format from DateTimeFormat for the current culture, and
        /// numbers from NumberFormat. Only when neither gives a string is the descriptor's
        /// StringFormat used, and a bare specifier is wrapped: "N2" becomes "{0:N2}", while "{0:C}"
        /// is kept as written.
        /// </summary>
        private string GetReportColumnInfoFormatString(ReportColumnInfo columnInfo) {
            string formatStr = null;
            var type = TypeUtilities.FindTypeByFullName(columnInfo.FullTypeName);
            if (type != null) {
                if (FormatUtilities.IsDateTime(type)) {
                    formatStr = CultureHelper.GetDateTimeFormatString(columnInfo.DateTimeFormat, CultureInfo.CurrentCulture);
                }
                else if (FormatUtilities.IsNumber(type)) {
                    formatStr = CultureHelper.GetNumberFormatString(columnInfo.NumberFormat);
                }
            }

            if (formatStr == null && !string.IsNullOrEmpty(columnInfo.StringFormat)) {
                formatStr = columnInfo.StringFormat;
                if (!formatStr.Contains("{")) formatStr = "{0:" + formatStr + "}";
            }

            return formatStr;
        }

        /// <summary>
        /// Works on a clone of CurrentUICulture, so the changes below stay with this column and
        /// never reach the shared culture. Only currency or percentage columns with CustomFormat
        /// get the descriptor's decimal digits and group separator; the separator is empty when
        /// UseNumberGroupSeparator is off.
        /// </summary>
        private CultureInfo GetReportColumnInfoCulture(ReportColumnInfo columnInfo) {
            var culture = (CultureInfo)CultureInfo.CurrentUICulture.Clone();
            var type = TypeUtilities.FindTypeByFullName(columnInfo.FullTypeName);
            if (type != null) {
                if (FormatUtilities.IsNumber(type)) {
                    if ((columnInfo.NumberFormat == NumberFormat.Currency || columnInfo.NumberFormat == NumberFormat.Percentage) && columnInfo.FormatOptions == NumberFormatOptions.CustomFormat) {
                        culture.NumberFormat.NumberDecimalDigits = columnInfo.Decimals;
                        culture.NumberFormat.NumberGroupSeparator = columnInfo.UseNumberGroupSeparator ? columnInfo.NumberGroupSeparator : string.Empty;
                    }
                }
            }

            return culture;
        }

        /// <summary>
        /// Descriptors that name a renderer go through the custom builder and receive the design
        /// flag, type name, owner and group, filter and sort permissions. Any descriptor still
        /// without a column gets a ReportColumn.
        /// </summary>
        private DataGridBoundColumn BuildReportColumn(ReportColumnInfo columnInfo, bool isInDesignTool) {
            DataGridBoundColumn result = null;

            // A renderer name that is empty or only whitespace counts as absent.
            if (!string.IsNullOrWhiteSpace(columnInfo.CustomReportColumnRenderer)) {
                if (CustomColumnBuilder == null) result = DefaultCustomColumnBuilder(columnInfo);
                else result = CustomColumnBuilder(columnInfo);

                if (result != null) {
                    ((ReportCustomColumn)result).IsInDesignTool = isInDesignTool;
                    ((ReportCustomColumn)result).FullTypeName = columnInfo.FullTypeName;
                    ((ReportCustomColumn)result).Owner = grid;
                    ((ReportCustomColumn)result).CanUserGroup = !ignoreColumnGroupSetting && columnInfo.AllowGroup;
                    ((ReportCustomColumn)result).CanUserFilter = !ignoreColumnFilterSettings && columnInfo.AllowFilter;
                    ((ReportCustomColumn)result).CanUserSort = !ignoreColumnGroupSetting && columnInfo.AllowSort;
                }
            }

            // Reached when no renderer is named, or when the builder could not produce a column.
            if (result == null) {
                // FilterText is cleared when filter settings are ignored, so the column starts
                // unfiltered; CanEdit follows the grid's inline-editing state at build time.
                result = new ReportColumn {
                    Id = columnInfo.Id,
                    Owner = grid,
                    CanEdit = IsInlineEditing,
                    CanUserGroup = !ignoreColumnGroupSetting && columnInfo.AllowGroup,
                    IsLink = columnInfo.IsLink,
                    IsRichText = columnInfo.IsRichText,
                    CanUserFilter = !ignoreColumnFilterSettings && columnInfo.AllowFilter,
                    FilterText = ignoreColumnFilterSettings ? null : columnInfo.FilterText,
                    FullTypeName = columnInfo.FullTypeName,
                    IsVisible = columnInfo.IsVisible,
                    DateTimeFormat = columnInfo.DateTimeFormat,
                    NumberFormat = columnInfo.NumberFormat,
                    StringFormat = columnInfo.StringFormat,
                    RowMinHeight = rowMinHeight
                };

                ((ReportColumn)result).SetTextAlignment(columnInfo.Alignment);
                ((ReportColumn)result).SetTextWrapping(columnInfo.Wrapping);
                ((ReportColumn)result).IsInDesignTool = isInDesignTool;
            }

            return result;
        }

        /// <summary>
        /// Creates the renderer from its type-name string; renderers that implement
        /// ISilverDataGridInitializableColumn also receive the whole descriptor.
        /// </summary>
        private ReportCustomColumn DefaultCustomColumnBuilder(ReportColumnInfo columnInfo) {
            var columnRenderer = TypeUtilities.InstantiateFromString<ReportCustomColumn>(columnInfo.CustomReportColumnRenderer);
            if (columnRenderer != null) {
                columnRenderer.FullTypeName = columnInfo.FullTypeName;
                columnRenderer.Owner = grid;
                if (columnRenderer is ISilverDataGridInitializableColumn)
                    ((ISilverDataGridInitializableColumn)columnRenderer).Initialize(columnInfo);
            }

            return columnRenderer;
        }

        /// <summary>
        /// NaN means automatic width and +Infinity one star share. A finite width becomes a star
        /// weight when columns fill the grid and pixels otherwise: widths 100 and 300 split a
        /// filling grid 25% and 75%, or stay at 100 and 300 pixels.
        /// </summary>
        static DataGridLength GetReportColumnWidth(ReportColumnInfo column, bool fillEntireWidth) {
            // automatic width
            if (double.IsNaN(column.Width))
                return new DataGridLength(0, DataGridLengthUnitType.Auto);

            // star width
            if (double.IsPositiveInfinity(column.Width))
                return new DataGridLength(1, DataGridLengthUnitType.Star);

            // constant width
            if (fillEntireWidth) // variable width
                return new DataGridLength(column.Width, DataGridLengthUnitType.Star);
            else
                return new DataGridLength(column.Width, DataGridLengthUnitType.Pixel);
        }

        /// <summary>
        /// Uses the rows, grouping and subtotals that come with viewData; a null viewData does
        /// nothing.
        /// </summary>
        public void InitializeGrid(ViewReportResultData viewData, string folderId = null) {
            if (viewData == null) return;
            InitializeGrid(viewData.Columns, viewData.Rows, folderId, viewData.ClientGroupBy, viewData.SubTotals);
        }

        /// <summary>
        /// Same as above, but shows the given rows instead of viewData.Rows.
        /// </summary>
        public void InitializeGrid(ViewReportResultData viewData, IEnumerable<ReportRow> rows, string folderId = null) {

            if (viewData == null) return;
            InitializeGrid(viewData.Columns, rows, folderId, viewData.ClientGroupBy, viewData.SubTotals);
        }

        /// <summary>
        /// Keeps folderId for the menus, previews and commands that follow, builds the columns, and
        /// resets the subtotal and group-header lists. It then applies grouping, sorting and
        /// filters inside one DeferRefresh, so the view refreshes once rather than once per
        /// setting.
        /// </summary>
        public void InitializeGrid(ReportColumnInfo[] columns, IEnumerable<ReportRow> rows, string folderId = null, string[] grouping = null,
                                   SubCalcFieldDefinition[] subTotals = null, string[] sorting = null) {
            this.folderId = folderId;

            InitializeGrid(columns);
            // A null subtotals array becomes an empty list, so GetAggregations and
            // GetTotalAggregations then yield nothing.
            subTotalFields = new List<SubCalcFieldDefinition>(subTotals ?? new SubCalcFieldDefinition[0]);
            // Starts a new header list; headers from the previous layout are no longer tracked.
            groupHeaders = new List<DataGridRowGroupHeader>();

            // With null rows the previous data source, if any, stays in place.
            if (rows != null) {
                // Once dataSource is set, the DataSource setter accepts only null.
                dataSource = new ReportRowDataSource(columns, rows, IsInlineEditing);
                base.DataSource = dataSource.Source;
            }

            // Without a collection view no grouping, sorting, filtering or selection is applied,
            // but the Reset notification at the end still runs.
            if (CollectionView != null) {
                using (DeferRefresh()) {
                    // Groups are added one field at a time, in array order.
                    if (grouping != null && grouping.Length > 0) {
                        foreach (var field in grouping)
                            SetGroup(field);
                    }

                    if (columns != null && columns.Length > 0) {
                        // An explicit sort list wins. Each name is matched to a descriptor by
                        // FieldName and unknown names are skipped; a column whose own SortingOrder
                        // is Unknown sorts Ascending, so ["Name"] with Unknown sorts Name
                        // ascending.
                        if (sorting != null && sorting.Length > 0) {
                            foreach (var sort in sorting) {
                                var column = (columns ?? new ReportColumnInfo[0]).FirstOrDefault(item => item.FieldName == sort);
                                if (column != null) {
                                    var sortOrder = column.SortingOrder == SortOrder.Unknown ? SortOrder.Ascending : column.SortingOrder;
                                    SetSort(column.FieldName, sortOrder);
                                }
                            }
                        }
                        else {
                            // Without a sort list, only columns that carry a known sort order of
                            // their own are sorted.
                            foreach (var column in columns ?? new ReportColumnInfo[0])
                                if (column.SortingOrder != SortOrder.Unknown)
                                    SetSort(column.FieldName, column.SortingOrder);
                        }

                        // Columns with saved filter text are filtered, and each filter receives
                        // the same format string the column's binding uses.
                        foreach (var column in columns ?? new ReportColumnInfo[0]) {
                            if (!string.IsNullOrEmpty(column.FilterText))
                                SetFilter(column.FieldName, column.FilterText, GetReportColumnInfoFormatString(column));
                        }
                    }

                }

                // Single selection starts on the first row; multiple selection starts with nothing
                // selected.
                grid.SelectedIndex = AllowMultipleSelection ? -1 : 0;

                if (!IgnoreColumnGroupSetting) {
                    // Collapsing is queued on the dispatcher so it runs after this method returns,
                    // and only when grouping was supplied and group settings aren't ignored.
                    if (CollapseGroupsOnLoading && !ArrayUtilities.IsEmpty(grouping)) {
                        Dispatcher.BeginInvoke(() => CollapseGroups());
                    }
                }
            }

            // A synthetic Reset lets OnViewCollectionChanged hide a stale row menu and update the
            // no-data text even when no rows were replaced.
            OnViewCollectionChanged(grid, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
        
        #endregion

        #region Transaction

        /// <summary>
        /// Every handler added here is removed in UnsubscribeFromGridEvents; a handler added to one
        /// list must be added to the other too. The vertical splitter is subscribed separately in
        /// EnsureRightSidePreviewControl.
        /// </summary>
        protected override void SubscribeToGridEvents(DataGrid grid) {
            base.SubscribeToGridEvents(grid);

            this.grid.SelectionChanged += OnGridSelectionChanged;
            this.grid.LoadingRow += OnGridLoadingRow;
            this.grid.UnloadingRow += OnGridUnloadingRow;

            this.grid.LoadingRowDetails += OnGridLoadingRowDetails;
            this.grid.UnloadingRowDetails += OnGridUnloadingRowDetails;

            this.grid.LoadingRowGroup += OnGridLoadingRowGroup;
            this.grid.UnloadingRowGroup += OnGridUnloadingRowGroup;
            this.grid.SizeChanged += OnGridSizeChanged;
            this.grid.ColumnHeaderDragCompleted += OnGridColumnHeaderDragCompleted;

            horizontalSplitter.MouseLeftButtonUp += OnSplitterMouseLeftButtonUp;
        }

        protected override void UnsubscribeFromGridEvents(DataGrid grid) {
            base.UnsubscribeFromGridEvents(grid);

            this.grid.SelectionChanged -= OnGridSelectionChanged;
            this.grid.LoadingRow -= OnGridLoadingRow;
            this.grid.UnloadingRow -= OnGridUnloadingRow;

            this.grid.LoadingRowDetails -= OnGridLoadingRowDetails;
            this.grid.UnloadingRowDetails -= OnGridUnloadingRowDetails;

            this.grid.LoadingRowGroup -= OnGridLoadingRowGroup;
            this.grid.UnloadingRowGroup -= OnGridUnloadingRowGroup;
            this.grid.SizeChanged -= OnGridSizeChanged;
            this.grid.ColumnHeaderDragCompleted -= OnGridColumnHeaderDragCompleted;

            horizontalSplitter.MouseLeftButtonUp -= OnSplitterMouseLeftButtonUp;
        }

        /// <summary>
        /// Caches the theme's EditCellStyle so the IsInlineEditing setter can switch to it later,
        /// and applies it now if inline editing is already on.
        /// </summary>
        protected override void UpdateStyleKey(string styleKey) {
            base.UpdateStyleKey(styleKey);
            var styles = (StylesCollection)Grid.GetValue(ThemeProperties.StylesProperty);
            if (styles != null) {
                StyleInfo editstyle = styles.Where(item => item.Key == "EditCellStyle").FirstOrDefault();
                if (editstyle != null) {
                    editingCellStyle = editstyle.Value;
                }
                if (IsInlineEditing && editingCellStyle != null) {
                    grid.CellStyle = editingCellStyle;
                }
            }
        }

        /// <summary>
        /// Only ISilverDataGridColumn columns can be filtered, and then only when their own
        /// CanUserFilter allows it.
        /// </summary>
        public override bool CanFilter(DataGridColumn column) {
            if (column is ISilverDataGridColumn) {
                return ((ISilverDataGridColumn)column).CanUserFilter;
            }
            return false;
        }

        /// <summary>
        /// Every ISilverDataGridColumn column follows the single CanEditColumns switch; other
        /// columns are never editable.
        /// </summary>
        public override bool CanEdit(DataGridColumn column) {
            if (column is ISilverDataGridColumn) {
                return CanEditColumns;
            }

            return false;
        }

        /// <summary>
        /// Once the grid was built from ReportRow values, the getter returns that source rather
        /// than the base value.
        /// </summary>
        public override IEnumerable DataSource {
            get {
                // always return data source from diff/merge algorithm
                if (dataSource != null)
                    return dataSource.Source;

                return base.DataSource;
            }
            set {
                // After a row-based build, only null is accepted: it clears the wrapper's source
                // and then the base value. The dataSource field itself stays set, so a later
                // non-null value still throws.
                if (dataSource != null) {
                    if (value == null)
                        dataSource.Source = null;
                    else
                        throw new InvalidOperationException("Cannot set DataSource when ReportDataGrid was initialized with a ReportRow collection");
                }
                base.DataSource = value;
            }
        }

        /// <summary>
        /// Counts by enumerating ItemsSource, so every read walks all items.
        /// </summary>
        public int ViewItemCount {
            get {
                if (grid.ItemsSource == null) return 0;
                var count = 0;
                foreach (var item in grid.ItemsSource) count++;
                return count;
            }
        }

        /// <summary>
        /// A Reset hides the row menu. A Remove hides it when a removed row has the same first
        /// entity ID and type name as the menu row, and a Replace reloads actions and preview. The
        /// no-data text is updated last.
        /// </summary>
        protected override void OnViewCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            base.OnViewCollectionChanged(sender, e);

            if (CollectionView != null) {
                if (e.Action == NotifyCollectionChangedAction.Reset) {
                    if (rowContextMenu != null && rowContextMenu.IsShown) {
                        rowContextMenu.Hide();
                    }
                }
                else if (e.Action == NotifyCollectionChangedAction.Remove) {
                    if (currentContextRowItem != null && rowContextMenu != null && rowContextMenu.IsShown) {
                        // The match uses entity identity rather than object reference, so a
                        // different row object for the same entity still closes the menu.
                        foreach (var item in e.OldItems.OfType<ReportRowItem>()) {
                            if (item.EntityActions != null && item.EntityActions.Length != 0
                                && item.EntityActions[0].EntityID == currentContextRowItem.EntityActions[0].EntityID
                                && item.EntityActions[0].EntityTypeName == currentContextRowItem.EntityActions[0].EntityTypeName) {
                                rowContextMenu.Hide();
                                break;
                            }
                        }
                    }
                }
                else if (e.Action == NotifyCollectionChangedAction.Replace) {
                    RefreshPreview();
                }
            }

            this.NoDataText.Visibility = Visibility.Collapsed;
            // The message shows when there are no columns, or when the view is missing or empty
            // and the message is not empty. Five columns with an empty view and an empty message
            // leave it hidden.
            if (ColumnCount == 0 || ((CollectionView == null || CollectionView.IsEmpty) && !string.IsNullOrEmpty(NoDataMessage)))
                this.NoDataText.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Positions are taken in the underlying data source, not in sorted or grouped view order;
        /// an item missing from the source gives -1. Requires a grid built from ReportRow values.
        /// </summary>
        public int[] SelectedIndexes {
            get {
                var selected = new List<int>();
                foreach (object item in SelectedItems)
                    selected.Add(dataSource.Source.IndexOf(item));

                return selected.ToArray();
            }
        }

        /// <summary>
        /// Report columns decide through their own CanUserGroup; other columns defer to the base
        /// class.
        /// </summary>
        public override bool CanGroup(DataGridColumn column) {
            if (column is ISilverDataGridColumn)
                return ((ISilverDataGridColumn)column).CanUserGroup;

            return base.CanGroup(column);
        }

        /// <summary>
        /// The child-to-parent group map is rebuilt whenever grouping changes.
        /// </summary>
        protected override void OnGroupingChanged() {
            base.OnGroupingChanged();
            BuildGroupsHierarchy();
        }

        /// <summary>
        /// A null group name becomes the text "null". The same string is used to build group paths
        /// and to match aggregated labels.
        /// </summary>
        string GetGroupName(CollectionViewGroup group) {
            return System.Convert.ToString(group.Name ?? "null");
        }

        /// <summary>
        /// Maps every group to its parent, with top-level groups mapped to null; BuildGroupPath
        /// walks this map upward.
        /// </summary>
        void BuildGroupsHierarchy() {
            groupsHierarchy = new Dictionary<CollectionViewGroup, CollectionViewGroup>();

            if (CollectionView.Groups != null) {
                foreach (var subGroupItem in CollectionView.Groups) {
                    var subGroup = (CollectionViewGroup)subGroupItem;
                    groupsHierarchy.Add(subGroup, null);
                    BuildGroupsHierarchy(subGroup);
                }
            }
        }

        /// <summary>
        /// Recursion stops at bottom-level groups, whose items are rows rather than subgroups.
        /// </summary>
        void BuildGroupsHierarchy(CollectionViewGroup group) {
            if (!group.IsBottomLevel) {
                foreach (var subGroup in group.Items.OfType<CollectionViewGroup>()) {
                    groupsHierarchy.Add(subGroup, group);
                    BuildGroupsHierarchy(subGroup);
                }
            }
        }

        /// <summary>
        /// Returns group names from the outermost level down. The map is rebuilt when it is empty
        /// or doesn't know the group, as after a refresh that created new group objects; an East
        /// &gt; Boston group gives ["East", "Boston"].
        /// </summary>
        List<string> BuildGroupPath(CollectionViewGroup group) {
            if (groupsHierarchy == null || groupsHierarchy.Count == 0)
                BuildGroupsHierarchy();

            var path = new List<string>();
            path.Add(GetGroupName(group));

            if (!groupsHierarchy.ContainsKey(group))
                BuildGroupsHierarchy();

            if (groupsHierarchy.ContainsKey(group)) {
                var parent = groupsHierarchy[group];
                while (parent != null) {
                    path.Add(GetGroupName(parent));
                    parent = groupsHierarchy[parent];
                }
            }

            // Names were gathered from the group upward, so they are reversed into outermost-first
            // order.
            path.Reverse();
            return path;
        }

        /// <summary>
        /// Child group to parent group; a null value marks a top-level group.
        /// </summary>
        Dictionary<CollectionViewGroup, CollectionViewGroup> groupsHierarchy;

        /// <summary>
        /// Rows leaving the selection lose their underline and cached actions, so selecting them
        /// again reloads their actions.
        /// </summary>
        void OnGridSelectionChanged(object sender, SelectionChangedEventArgs e) {
            foreach (var oldItem in e.RemovedItems.OfType<ReportRowItem>()) {
                HideRowHyperlink(oldItem);
                ResetRowAction(oldItem);
            }
        }

        /// <summary>
        /// Hover handlers are attached only when ShowLinkOnHover is on, and a selected row brought
        /// back into view gets its underline again.
        /// </summary>
        void OnGridLoadingRow(object sender, DataGridRowEventArgs e) {
            e.Row.MinHeight = rowMinHeight;

            ReportRowItem newItem = e.Row.DataContext as ReportRowItem;
            if (newItem == null) return;

            if (ShowLinkOnHover) {
                e.Row.MouseEnter += OnRowMouseEnter;
                e.Row.MouseLeave += OnRowMouseLeave;
            }

            if (newItem == SelectedItem && ShowLinkOnHover) {
                ShowRowHyperlink(e.Row);
            }
        }

        /// <summary>
        /// Detaches the hover handlers, removes the underline, hides a context menu anchored inside
        /// this row, and drops the row's cached actions before the row leaves view.
        /// </summary>
        void OnGridUnloadingRow(object sender, DataGridRowEventArgs e) {
            e.Row.MouseEnter -= OnRowMouseEnter;
            e.Row.MouseLeave -= OnRowMouseLeave;

            HideRowHyperlink(e.Row);

            var stickTo = ContextMenuView.GetStickTo();
            if (stickTo != null && stickTo.IsInside(e.Row))
                ContextMenuView.HideMenu();

            var oldItem = e.Row.DataContext as ReportRowItem;
            if (oldItem == null) return;

            ResetRowAction(oldItem);
        }

        void OnRowMouseEnter(object sender, MouseEventArgs e) {
            var row = sender as DataGridRow;
            if (row == null) return;

            ShowRowHyperlink(row);
        }

        void OnRowMouseLeave(object sender, MouseEventArgs e) {
            var row = sender as DataGridRow;
            if (row == null) return;

            // Leaving the selected row keeps its underline; other rows lose theirs.
            if (this.SelectedItem != row.DataContext)
                HideRowHyperlink(row);
        }

        /// <summary>
        /// Overloads take either a row item or a DataGridRow; each touches only the first visible
        /// report column's TextBlock and does nothing when no such column or TextBlock exists.
        /// </summary>
        void ShowRowHyperlink(object item) {
            var column = GetFirstColumn();
            TextBlock textBlock = column == null ? null : column.GetCellContent(item) as TextBlock;
            if (textBlock != null) ShowHyperlink(textBlock);
        }

        void HideRowHyperlink(object item) {
            var column = GetFirstColumn();
            TextBlock textBlock = column == null ? null : column.GetCellContent(item) as TextBlock;
            if (textBlock != null) HideHyperlink(textBlock);
        }

        void ShowRowHyperlink(DataGridRow dataGridRow) {
            var column = GetFirstColumn();
            TextBlock textBlock = column == null ? null : column.GetCellContent(dataGridRow) as TextBlock;
            if (textBlock != null) ShowHyperlink(textBlock);
        }

        void HideRowHyperlink(DataGridRow dataGridRow) {
            var column = GetFirstColumn();
            TextBlock textBlock = column == null ? null : column.GetCellContent(dataGridRow) as TextBlock;
            if (textBlock != null) HideHyperlink(textBlock);
        }

        /// <summary>
        /// A null TextDecorations marks a block with no link yet, so the underline and click
        /// handler are added once; removing before adding also prevents a second subscription.
        /// </summary>
        void ShowHyperlink(TextBlock textBlock) {
            if (textBlock != null && textBlock.TextDecorations == null) {
                textBlock.MouseLeftButtonUp -= OnRowLinkMouseLeftButtonUp;
                textBlock.MouseLeftButtonUp += OnRowLinkMouseLeftButtonUp;

                textBlock.TextDecorations = TextDecorations.Underline;
                textBlock.Cursor = Cursors.Hand;
            }
        }

        /// <summary>
        /// Reverses ShowHyperlink, and only for a block that is currently decorated.
        /// </summary>
        void HideHyperlink(TextBlock textBlock) {
            if (textBlock != null && textBlock.TextDecorations != null) {
                textBlock.MouseLeftButtonUp -= OnRowLinkMouseLeftButtonUp;

                textBlock.TextDecorations = null;
                textBlock.Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// In Inline mode the row-details element is the preview control, so the most recently
        /// loaded details element becomes previewControl and gets the current action flag and
        /// height.
        /// </summary>
        void OnGridLoadingRowDetails(object sender, DataGridRowDetailsEventArgs e) {
            previewControl = e.DetailsElement as ReportRowView;
            if (previewControl != null) {
                previewControl.ShowActions = ShowRowActions;
                previewControl.Height = previewHeight;
            }
        }

        /// <summary>
        /// Cleared only when the unloading element is the tracked one, since another row's details
        /// may have loaded since.
        /// </summary>
        void OnGridUnloadingRowDetails(object sender, DataGridRowDetailsEventArgs e) {
            if (previewControl == e.DetailsElement)
                previewControl = null;
        }

        /// <summary>
        /// Stops tracking the header and detaches its handler so Aggregations updates no longer
        /// reach it.
        /// </summary>
        void OnGridUnloadingRowGroup(object sender, DataGridRowGroupHeaderEventArgs e) {
            groupHeaders.Remove(e.RowGroupHeader);
            e.RowGroupHeader.SizeChanged -= OnRowGroupHeaderSizeChanged;
            e.RowGroupHeader.Tag = null;
        }

        /// <summary>
        /// Styles the header by its grouping level and stores a ReportGroupHeaderInfo in Tag with
        /// the label and aggregations. The level is the PropertyName's position in GroupByColumns,
        /// or 0 when it isn't found.
        /// </summary>
        void OnGridLoadingRowGroup(object sender, DataGridRowGroupHeaderEventArgs e) {
            CollectionViewGroup group = (CollectionViewGroup)e.RowGroupHeader.DataContext;

            string propertyName = e.RowGroupHeader.PropertyName;
            string columnTitle = GetColumnTitleByPath(propertyName) as string;

            // With GroupByColumns ["Region", "City"], a City header has index 1 and takes
            // GroupLevelInfo[1]; a GroupLevelInfo of one entry then gives no level styling.
            var index = 0;

            if (!ArrayUtilities.IsEmpty(GroupByColumns)) {
                for (int i = 0; i < GroupByColumns.Length; i++) {
                    if (GroupByColumns[i] == propertyName) {
                        index = i;
                        break;
                    }
                }
            }

            ReportGroupLevelInfo levelInfo = null;

            if (!ArrayUtilities.IsEmpty(GroupLevelInfo)) {
                if (index < GroupLevelInfo.Length) {
                    levelInfo = GroupLevelInfo[index];
                }
            }

            if (levelInfo != null) {
                e.RowGroupHeader.SublevelIndent = (double)levelInfo.IndentationLevel;
                e.RowGroupHeader.FontSize = (double)levelInfo.FontSize;
            }

            groupHeaders.Add(e.RowGroupHeader);
            e.RowGroupHeader.Tag = new ReportGroupHeaderInfo() {
                ShowOnlyValue = ShowOnlyGroupValue,
                DisableCollapsing = DisableCollapsingGroups,
                ColumnName = (columnTitle ?? propertyName) + ":",
                CountAggregationView = GetCountAggregations(group),
                SummaryAggregations = GetAggregations(group)
            };

            UpdateRowGroupHeaderSize(e.RowGroupHeader);

            foreach (var item in group.Items.OfType<SilverDataGridItem>()) {
                item.IsSelected = item.IsSelected;
            }

            // Disabling the whole header is how collapsing is turned off.
            if (DisableCollapsingGroups) e.RowGroupHeader.IsEnabled = false;
            e.RowGroupHeader.SizeChanged += OnRowGroupHeaderSizeChanged;
        }


        /// <summary>
        /// Recomputes the summary margin whenever a header resizes.
        /// </summary>
        void OnRowGroupHeaderSizeChanged(object sender, SizeChangedEventArgs e) {
            var header = sender as DataGridRowGroupHeader;
            UpdateRowGroupHeaderSize(header);
        }

        void UpdateRowGroupHeadersSize() {
            foreach (DataGridRowGroupHeader header in groupHeaders) {
                UpdateRowGroupHeaderSize(header);
            }
        }

        /// <summary>
        /// Gives the header's summary label a right margin equal to the horizontal scrollbar's
        /// Maximum while the scrollbar shows, and 0 otherwise; a Maximum of 250 gives a right
        /// margin of 250. Depends on template parts named Root, GroupSummaryElement and
        /// HorizontalScrollbar; without them nothing changes.
        /// </summary>
        void UpdateRowGroupHeaderSize(DataGridRowGroupHeader header) {
            if (header == null) return;

            var container = (Grid)header.GetVisualDescendants().FirstOrDefault(item => item is Grid && ((Grid)item).Name == "Root");
            if (container == null) return;

            var label = header.GetVisualDescendants().OfType<FrameworkElement>().FirstOrDefault(item => item.Name == "GroupSummaryElement");
            var scroller = grid.GetVisualDescendants().OfType<ScrollBar>().FirstOrDefault(item => item.Name == "HorizontalScrollbar");

            if (scroller != null && label != null) {
                if (scroller.Visibility == System.Windows.Visibility.Collapsed) {
                    label.Margin = new Thickness(0, 0, 0, 0);
                }
                else {
                    label.Margin = new Thickness(0, 0, scroller.Maximum, 0);
                }
            }
        }

        /// <summary>
        /// Switches to a tooltip preview when the grid gets too short for an Inline or Bottom
        /// preview, and back once it is tall enough again. Each switch adds one to
        /// suspendedSizeChanged, so the resize that the switch itself causes is skipped.
        /// </summary>
        void OnGridSizeChanged(object sender, SizeChangedEventArgs e) {
            UpdateRowGroupHeadersSize();

            if (suspendedSizeChanged > 0) {
                suspendedSizeChanged--;
            }
            else {
                PreviewDisplayMode mode = PreviewMode;
                switch (mode) {
                    case PreviewDisplayMode.Inline:
                    case PreviewDisplayMode.Bottom:
                        if (previewControl != null) {
                            // With Bottom mode and a preview height of 100, the tooltip is forced
                            // below 100 pixels and released only at 200 or more (previewHeight +
                            // 100). The gap keeps the mode from flipping at every small resize;
                            // Inline adds the preview's height to the lower threshold.
                            var limit = 100 + (mode == PreviewDisplayMode.Inline ? previewControl.Height : 0);
                            if (e.NewSize.Height < limit) {
                                ForcedTooltipPreviewMode = true;
                                suspendedSizeChanged++;
                            }
                        }

                        break;
                    default:
                        // Once forced, PreviewMode reports Tooltip, so the way back runs in this
                        // default branch; a NaN preview height leaves the tooltip on.
                        if (!forcedTooltipPreviewMode || double.IsNaN(previewHeight))
                            break;
                        var newHeight = previewHeight + 100;
                        if (e.NewSize.Height >= newHeight) {
                            ForcedTooltipPreviewMode = false;
                            suspendedSizeChanged++;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// A column reorder can change the first column, so link indicators are rebuilt before the
        /// settings change is reported.
        /// </summary>
        private void OnGridColumnHeaderDragCompleted(object sender, DragCompletedEventArgs e) {
            UpdateColumnsActions();
            RaiseGridSettingsChanged();
            if (RefreshCallback != null) RefreshCallback();
        }

        /// <summary>
        /// Runs the base handling first. Then, over a column, raises GridMouseLeftButtonDown and
        /// claims the press when the selected row's cell in that column holds a TextBlock with a
        /// Tag.
        /// </summary>
        protected override bool HandleMouseLeftButtonDown(MouseButtonEventArgs args) {
            if (base.HandleMouseLeftButtonDown(args)) return true;

            DataGridColumn column = GetDataGridColumnForMouse(args);
            if (column == null) return false;

            if (GridMouseLeftButtonDown != null) GridMouseLeftButtonDown(grid, args);
            if (SelectedItem == null) return false;

            TextBlock textBlock = column == null ? null : column.GetCellContent(SelectedItem) as TextBlock;
            return textBlock != null && textBlock.Tag != null;
        }

        /// <summary>
        /// Handles clicks only in Tooltip mode and returns true once past that check. A click off a
        /// row or with several rows selected closes the tooltip; otherwise the row's actions are
        /// loaded if needed and the link and tooltip are shown.
        /// </summary>
        protected override bool HandleMouseLeftButtonUp(MouseButtonEventArgs args) {
            if (args.Handled) return false;
            if (SelectedItems.Count == 0) return false;

            if (PreviewMode != PreviewDisplayMode.Tooltip) {
                return false;
            }

            DataGridRow row = GetDataGridRowForMouse(args);
            if (row == null || SelectedItems.Count > 1) {
                if (previewLayer != null) previewLayer.Close();
            }
            else {
                ReportRowItem reportRowItem = row.DataContext as ReportRowItem;
                if (reportRowItem != null) {
                    Action action = null;
                    if (reportRowItem.EntityInfo == null) {
                        // IsLoading stops a second click from starting another load for the same
                        // row; it is set before the worker starts and cleared in finally.
                        if (!reportRowItem.IsLoading) {
                            reportRowItem.IsLoading = true;
                            if (action == null) action = delegate {
                                bool completed = false;
                                try {
                                    ReportRowsActionsLoader.LoadReportRowData(reportRowItem, FilterRowActions, ActionCategoriesToShow, FilterRowActionsByName, ActionsToShow);
                                    completed = true;
                                }
                                catch {
                                    // A failed load clears the row's cached actions, so the next
                                    // click tries again.
                                    ResetRowAction(reportRowItem);
                                }
                                finally {
                                    reportRowItem.IsLoading = false;
                                }

                                if (completed) {
                                    // The menu and tooltip work runs inside SilverDispatcher.Send
                                    // rather than directly on the worker thread, and the preview
                                    // mode is checked again because it may have changed during the
                                    // load.
                                    SilverDispatcher.Send(delegate {
                                        ShowRowHyperlink(row);
                                        if (PreviewMode == PreviewDisplayMode.ElementMenu) {
                                            ShowElementContextMenu(row, reportRowItem);
                                        }
                                        else if (PreviewMode == PreviewDisplayMode.Tooltip) {
                                            GlobalRectangle rectangle = new GlobalRectangle(row);
                                            rectangle.Clip = new GlobalRectangle(grid);

                                            // The tooltip is the grid width minus 40, capped by
                                            // previewWidth: a 640-pixel grid gives 500 for a
                                            // previewWidth of 500 and 600 for NaN.
                                            var extraSpace = 40; // (vertical scrollbar width)
                                            var gridWidth = grid.ActualWidth - extraSpace;
                                            if (!double.IsNaN(previewWidth)) previewControl.Width = Math.Min(previewWidth, gridWidth);
                                            else previewControl.Width = gridWidth;

                                            previewControl.ClearPreview();
                                            UpdatePreview(reportRowItem);
                                            previewLayer.Show(rectangle);
                                        }
                                    });
                                }
                            };

                            SilverDispatcher.StartThread(action);
                        }
                    }
                    else {
                        // Actions are already cached, so the link, menu or tooltip shows at once
                        // with no load.
                        ShowRowHyperlink(row);

                        if (PreviewMode == PreviewDisplayMode.ElementMenu) {
                            ShowElementContextMenu(row, reportRowItem);
                        }
                        else if (PreviewMode == PreviewDisplayMode.Tooltip) {
                            GlobalRectangle rectangle = new GlobalRectangle(row);
                            rectangle.Clip = new GlobalRectangle(grid);

                            var extraSpace = 40; // (vertical scrollbar width)
                            var gridWidth = grid.ActualWidth - extraSpace;
                            if (!double.IsNaN(previewWidth)) previewControl.Width = Math.Min(previewWidth, gridWidth);
                            else previewControl.Width = gridWidth;

                            previewControl.ClearPreview();
                            UpdatePreview(reportRowItem);
                            previewLayer.Show(rectangle);
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// A tooltip preview is a separate layer, so it is closed when the grid unloads.
        /// </summary>
        protected override void OnGridUnloaded(object sender, RoutedEventArgs e) {
            if (previewLayer != null) previewLayer.Close();
        }

        /// <summary>
        /// A finished splitter drag is reported as a settings change, focus returns to the grid,
        /// and the refresh callback runs.
        /// </summary>
        void OnSplitterMouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            RaiseGridSettingsChanged();
            SetFocus();
            if (RefreshCallback != null) RefreshCallback();
        }

        /// <summary>
        /// Clears and closes the current preview right away, then restarts the debounce timer;
        /// stopping before starting makes each selection wait the full 250 ms again.
        /// </summary>
        protected override void HandleItemsSelection() {
            if (previewControl != null) previewControl.ClearPreview();
            if (previewLayer != null) previewLayer.Close();
            base.HandleItemsSelection();

            if (delayedSelectionTimer.IsEnabled)
                delayedSelectionTimer.Stop();
            delayedSelectionTimer.Start();
        }

        /// <summary>
        /// The timer works as a one-shot: it stops itself, reports the selection and loads options
        /// for it.
        /// </summary>
        void OnHandleItemsSectionTimeEllapsed(object sender, EventArgs e) {
            if (delayedSelectionTimer.IsEnabled)
                delayedSelectionTimer.Stop();

            if (SelectedRowChanged != null) SelectedRowChanged(SelectedItem as ReportRowItem);
            LoadOptionsForSelectedItems();
        }

        /// <summary>
        /// Switches to group-action display when context-menu actions are on and either group
        /// actions or multiple selection is allowed. One selected row reloads when it has no entity
        /// info yet and otherwise reuses the cache; several rows are underlined and reloaded.
        /// </summary>
        void LoadOptionsForSelectedItems() {
            if (ShowContextMenuActions && (AllowGroupActions || AllowMultipleSelection)) {
                // Setting AllowGroupActions true also turns multiple selection on through
                // OnAllowGroupActionsChanged.
                AllowGroupActions = true;
                IsDisplayingGroupActions = true;
            }
            else {
                IsDisplayingGroupActions = false;
            }

            if (SelectedItems.Count == 1) {
                ReportRowItem reportRowItem = SelectedItem as ReportRowItem;
                if (reportRowItem != null) {
                    // A row still loading is skipped; the running load updates it when it
                    // finishes.
                    if (!reportRowItem.IsLoading) {
                        if (reportRowItem.EntityInfo == null)
                            RefreshPreview();
                        else
                            UpdatePreview(reportRowItem);
                    }
                }
            }
            else {
                foreach (object item in SelectedItems) ShowRowHyperlink(item);
                RefreshPreview();
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Set by the first InitializeGrid call that receives columns; nothing here sets it back.
        /// </summary>
        public bool IsInitialized { get; private set; }

        public NavigateBehavior NavigateBehavior {
            get {
                return navigateBehavior;
            }
            set {
                navigateBehavior = value;
            }
        }

        public bool IgnoreColumnGroupSetting {
            get {
                return ignoreColumnGroupSetting;
            }
            set {
                ignoreColumnGroupSetting = value;
            }
        }

        public bool IgnoreColumnSortSetting {
            get {
                return ignoreColumnSortSetting;
            }
            set {
                ignoreColumnSortSetting = value;
            }
        }

        public bool IgnoreColumnFilterSettings {
            get {
                return ignoreColumnFilterSettings;
            }
            set {
                ignoreColumnFilterSettings = value;
            }
        }

        /// <summary>
        /// Wraps the output in a ChartSource for path lookups, then refreshes every tracked group
        /// header and the totals row.
        /// </summary>
        public Output Aggregations {
            get {
                return aggregations;
            }
            set {
                aggregations = value;
                aggregationsSource = new ChartSource(aggregations);
                UpdateReportGroupSummaries();
                UpdateReportGridTotals();
            }
        }

        /// <summary>
        /// Indexed by the grouping field's position in GroupByColumns; see OnGridLoadingRowGroup.
        /// </summary>
        public ReportGroupLevelInfo[] GroupLevelInfo { get; set; }

        /// <summary>
        /// Read only while columns are built, so it must be set before InitializeGrid.
        /// </summary>
        public bool ColumnsFillEntireWidth { get; set; }

        /// <summary>
        /// Applied only during InitializeGrid, and only when grouping was given and group settings
        /// aren't ignored.
        /// </summary>
        public bool CollapseGroupsOnLoading { get; set; }

        /// <summary>
        /// Stored directly in the NoDataText block, which OnViewCollectionChanged shows or hides.
        /// </summary>
        public string NoDataMessage {
            get {
                return this.NoDataText.Text;
            }
            set {
                this.NoDataText.Text = value;
            }
        }

        public bool RunRowNavigateActionInNewWindow { get; set; }

        public bool CanEditColumns { get; set; }

        /// <summary>
        /// After the base accepts the value, turns multiple selection off while editing, passes the
        /// flag to editable columns and the data source, shows row headers only while editing, and
        /// swaps between the edit and default cell styles.
        /// </summary>
        public override bool IsInlineEditing {
            get {
                return base.IsInlineEditing;
            }
            set {
                base.IsInlineEditing = value;
                // Stops when the base kept a different value, so nothing below runs for a rejected
                // change.
                if (base.IsInlineEditing != value) return;
                this.AllowMultipleSelection = !value;
                foreach (ISilverDataGridEditableColumn column in this.Columns.OfType<ISilverDataGridEditableColumn>())
                    column.AllowEdit = IsInlineEditing;
                if (dataSource != null)
                    dataSource.IsInlineEdit = IsInlineEditing;
                this.grid.HeadersVisibility = value ? DataGridHeadersVisibility.All : DataGridHeadersVisibility.Column;

                if (IsInlineEditing && editingCellStyle != null) {
                    grid.CellStyle = editingCellStyle;
                }
                else if (defaultCellStyle != null) {
                    grid.CellStyle = defaultCellStyle;
                }
            }
        }

        /// <summary>
        /// Dependency property; each change sets AllowMultipleSelection to the same value.
        /// </summary>
        public bool AllowGroupActions {
            get {
                return (bool)GetValue(AllowGroupActionsProperty);
            }
            set {
                SetValue(AllowGroupActionsProperty, value);
            }
        }

        /// <summary>
        /// Keeps multiple selection equal to AllowGroupActions, whichever value it takes.
        /// </summary>
        static void OnAllowGroupActionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            ReportGridView grid = d as ReportGridView;
            if (grid == null)
                return;

            grid.AllowMultipleSelection = (bool)e.NewValue;
        }

        /// <summary>
        /// Setting the current value does nothing; a real change reaches the preview control and
        /// reloads actions and preview.
        /// </summary>
        public bool ShowRowActions {
            get {
                return showActions;
            }
            set {
                if (showActions == value)
                    return;
                showActions = value;
                if (previewControl != null)
                    previewControl.ShowActions = showActions;
                RefreshPreview();
            }
        }

        public bool ShowContextMenuActions { get; set; }

        /// <summary>
        /// Passed with ActionCategoriesToShow to every action load made from this grid.
        /// </summary>
        public bool FilterRowActions {
            get {
                return filterRowActions;
            }
            set {
                filterRowActions = value;
            }
        }

        public string[] ActionCategoriesToShow { get; set; }

        /// <summary>
        /// Passed with ActionsToShow to every action load made from this grid.
        /// </summary>
        public bool FilterRowActionsByName {
            get {
                return filterRowActionsByName;
            }
            set {
                filterRowActionsByName = value;
            }
        }

        public string[] ActionsToShow { get; set; }

        public bool ShowLinkOnHover { get; set; }

        public bool ShowGroupSummary { get; set; }

        public bool ShowOnlyGroupValue { get; set; }

        public bool DisableCollapsingGroups { get; set; }

        #endregion

        #region Preview

        /// <summary>
        /// Group-action display outranks a forced tooltip, which outranks the configured mode. The
        /// setter compares with the configured value only: with Bottom configured and a forced
        /// tooltip, setting Inline stores Inline, but the effective mode stays Tooltip and no
        /// controls are swapped.
        /// </summary>
        public PreviewDisplayMode PreviewMode {
            get {
                return isDisplayingGroupActions ? PreviewDisplayMode.ElementMenu :
                           forcedTooltipPreviewMode ? PreviewDisplayMode.Tooltip : previewMode;
            }
            set {
                if (previewMode == value) return;
                UpdatePreviewControls(() => previewMode = value);
            }
        }

        /// <summary>
        /// In RightSide mode reads the rendered width, which a splitter drag may have changed;
        /// otherwise returns the stored value.
        /// </summary>
        public double PreviewWidth {
            get {
                if (PreviewMode == PreviewDisplayMode.RightSide && previewControl != null) return previewControl.ActualWidth;
                else return previewWidth;
            }
            set {
                previewWidth = value;
                // Compares with the configured mode, not PreviewMode, before resizing the tooltip
                // control.
                if (previewMode == PreviewDisplayMode.Tooltip && previewControl != null) previewControl.Width = previewWidth;
                if (PreviewMode == PreviewDisplayMode.RightSide) {
                    EnsureRightSidePreviewControl();
                }
            }
        }

        /// <summary>
        /// The stored value, not the rendered height that PreviewHeight may report.
        /// </summary>
        public double DefaultPreviewHeight {
            get {
                return this.previewHeight;
            }
        }

        public double DefaultPreviewWidth {
            get {
                return this.previewWidth;
            }
        }

        public double DefaultActionHeight {
            get {
                return this.actionHeight;
            }
        }

        /// <summary>
        /// In Bottom mode reads the rendered height, which the splitter may have changed.
        /// </summary>
        public double PreviewHeight {
            get {
                if (PreviewMode == PreviewDisplayMode.Bottom && previewControl != null) return previewControl.ActualHeight;
                else return previewHeight;
            }
            // Only acts when a preview control exists: Bottom re-splits the rows, RightSide
            // re-lays the column, and other modes set the control height directly.
            set {
                previewHeight = value;
                if (previewControl != null) {
                    if (PreviewMode == PreviewDisplayMode.Bottom) {
                        EnsurePreviewControl();
                    }
                    else if (PreviewMode == PreviewDisplayMode.RightSide) {
                        EnsureRightSidePreviewControl();
                    }
                    else {
                        previewControl.Height = previewHeight;
                    }
                }
            }
        }

        /// <summary>
        /// Only RightSide uses the action height, so only that mode is re-laid on a change.
        /// </summary>
        public double ActionHeight {
            get {
                return this.actionHeight;
            }
            set {
                if (this.actionHeight != value) {
                    this.actionHeight = value;

                    if (previewControl != null) {
                        if (PreviewMode == PreviewDisplayMode.RightSide) {
                            EnsureRightSidePreviewControl();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes the stored values directly, without the setters or UpdatePreviewControls, and
        /// then subscribes the configured mode rather than the effective PreviewMode.
        /// </summary>
        public void SetGridPreviewProperties(PreviewDisplayMode previewMode, double previewWidth, double previewHeight, double actionHeight, bool showRowActions) {
            this.previewMode = previewMode;
            this.previewWidth = previewWidth;
            this.previewHeight = previewHeight;
            this.actionHeight = actionHeight;
            this.showActions = showRowActions;
            SubscribeToPreview(this.previewMode);
        }
        #endregion

        #region ScrollBars

        public ScrollBarVisibility VerticalScrollBarVisibility {
            get {
                return grid.VerticalScrollBarVisibility;
            }
            set {
                grid.VerticalScrollBarVisibility = value;
            }
        }

        public ScrollBarVisibility HorizontalScrollBarVisibility {
            get {
                return grid.HorizontalScrollBarVisibility;
            }
            set {
                grid.HorizontalScrollBarVisibility = value;
            }
        }

        #endregion

        /// <summary>
        /// Goes through UpdatePreviewControls, so controls swap only when the effective mode
        /// actually changes.
        /// </summary>
        private bool ForcedTooltipPreviewMode {
            set {
                if (forcedTooltipPreviewMode == value)
                    return;

                UpdatePreviewControls(() => forcedTooltipPreviewMode = value);
            }
        }

        /// <summary>
        /// Turning group actions off also hides and drops the group actions menu before the mode is
        /// updated.
        /// </summary>
        bool IsDisplayingGroupActions {
            set {
                if (isDisplayingGroupActions == value)
                    return;

                if (!value && groupActionsMenu != null) {
                    groupActionsMenu.Hide();
                    groupActionsMenu = null;
                }

                UpdatePreviewControls(() => isDisplayingGroupActions = value);
            }
        }

        #region Hyperlinks

        /// <summary>
        /// A click on an underlined link loads the row's actions on a worker thread, even if some
        /// are already cached. It then runs the grid's default action when the row has one and
        /// otherwise opens the row's action menu.
        /// </summary>
        void OnRowLinkMouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            FrameworkElement hyperlink = sender as FrameworkElement;
            if (hyperlink != null) {
                Action action = null;
                DataGridRow row = GetDataRowForElement(hyperlink);
                ReportRowItem reportRowItem = row.DataContext as ReportRowItem;
                if (reportRowItem != null) {
                    if (!reportRowItem.IsLoading) {
                        reportRowItem.IsLoading = true;
                        // The click is consumed only when a load starts; clicks during a load pass
                        // through.
                        e.Handled = true;
                        if (action == null) action = delegate {
                            bool networkError = false;
                            try {
                                ReportRowsActionsLoader.LoadReportRowData(reportRowItem, FilterRowActions, ActionCategoriesToShow, FilterRowActionsByName, ActionsToShow);
                            }
                            catch {
                                ResetRowAction(reportRowItem);
                                networkError = true;
                            }
                            finally {
                                reportRowItem.IsLoading = false;
                            }

                            // After a failed load nothing is shown.
                            if (!networkError) {

                                SilverDispatcher.Send(delegate {
                                    if (reportRowItem.HasGridAction)
                                        HandleGridDefaultActions(hyperlink, reportRowItem.GridAction, reportRowItem.EntityInfo);
                                    else
                                        ShowElementContextMenu(hyperlink, reportRowItem);
                                });
                            }
                        };

                        SilverDispatcher.StartThread(action);
                    }
                }
            }
        }

        /// <summary>
        /// A navigate action with Layer behaviour opens its page in a ReportGridViewActionLayer and
        /// skips the command. Other behaviours adjust the navigation type and run the command, and
        /// non-navigate actions run as they are; command errors show in an error popup.
        /// </summary>
        void HandleGridDefaultActions(FrameworkElement hyperlink, ActionHeader gridAction, EntityReportAction entityReportAction) {
            if (hyperlink == null) return;
            if (gridAction == null) return;
            if (entityReportAction == null) return;

            bool handled = true;

            string entityTypeName = entityReportAction != null ? entityReportAction.EntityTypeName : null;
            string entityId = entityReportAction != null ? entityReportAction.EntityID : null;

            NavigateActionHeader navigate = gridAction as NavigateActionHeader;
            if (navigate != null) {
                if (this.NavigateBehavior == NavigateBehavior.Layer) {
                    handled = false;
                    ReportGridViewActionLayer newLayer = new ReportGridViewActionLayer(this.grid, hyperlink);
                    LocalServicesHelper.NavigationService.ShowPageInLayer(newLayer, navigate.FolderId, navigate.PageName, navigate.PageParameters);
                }
                else {
                    // Window opens a window and Portal navigates in the folder. The Default and
                    // Normal behaviours navigate in the folder only outside the portal or inside
                    // SilverWindowContent, and otherwise keep the type they came with. The change
                    // is made on the row's own action header.
                    if (this.NavigateBehavior == NavigateBehavior.Window) {
                        navigate.NavigationType = DecisionsFramework.ServiceLayer.Actions.NavigateType.Window;
                    }
                    else if (this.NavigateBehavior == NavigateBehavior.Portal) {
                        navigate.NavigationType = DecisionsFramework.ServiceLayer.Actions.NavigateType.Folder;
                    }
                    else if (this.NavigateBehavior == NavigateBehavior.Default || this.NavigateBehavior == NavigateBehavior.Normal
                        || this.NavigateBehavior == NavigateBehavior.NormalSingleNonViewerTarget || this.NavigateBehavior == NavigateBehavior.NormalMultipleNonViewerTargets) {
                        // Standalone applications and windowed content navigate inside the folder; the Normal
                        // behaviours (drill-down viewers widen theirs to NormalMultipleNonViewerTargets) navigate the same way.
                        if (LocalServicesHelper.SilverApplication != null && !LocalServicesHelper.SilverApplication.RunInPortal)
                            navigate.NavigationType = DecisionsFramework.ServiceLayer.Actions.NavigateType.Folder;
                        else if (this.GetProvidedStuff<NorbeTix.UI.Controls.Layers.SilverWindowContent>() != null)
                            navigate.NavigationType = DecisionsFramework.ServiceLayer.Actions.NavigateType.Folder;
                    }
                }
            }

            if (handled) {
                try {
                    // Uses the folderId given to InitializeGrid.
                    ActionHelper.ExecuteCommand(gridAction, NorbeTix.UI.SilverServices.Context, entityTypeName, entityId, folderId);
                }
                catch (Exception e) {
                    SilverErrorPopup.ShowExeption(e);
                }
            }
        }

        /// <summary>
        /// Runs the grid action of the row holding the clicked element; rows without a report item
        /// or grid action are ignored.
        /// </summary>
        void RowNavigateActionHandler(object sender, MouseButtonEventArgs e) {
            FrameworkElement hyperlink = sender as FrameworkElement;
            DataGridRow row = GetDataRowForElement(hyperlink);

            ReportRowItem reportRowItem = row.DataContext as ReportRowItem;
            if (reportRowItem == null) return;
            if (reportRowItem.GridAction == null) return;

            HandleGridDefaultActions(hyperlink, reportRowItem.GridAction, reportRowItem.EntityInfo);
        }

        void SetRowAction(ActionHeader action, ReportRowItem row, EntityReportAction entityInfo) {
        }

        /// <summary>
        /// Clearing EntityInfo marks the row as not loaded; the tooltip path and
        /// LoadOptionsForSelectedItems test it to decide whether to load again.
        /// </summary>
        void ResetRowAction(ReportRowItem row) {
            row.RowActionHeaders = null;
            row.EntityInfo = null;
        }

        /// <summary>
        /// The first visible report column's content for the item, or null when there is no such
        /// column.
        /// </summary>
        FrameworkElement GetRowActionIndicator(object item) {
            var column = GetFirstColumn();
            if (column == null) return null;

            return column.GetCellContent(item);
        }

        /// <summary>
        /// Runs only for a selected report row whose grid action and entity info are both loaded;
        /// it clears the link indicators of every column before setting the row's action.
        /// </summary>
        void UpdateColumnsActions() {
            if (Columns.Count == 0) return;
            if (SelectedItem == null) return;

            ReportRowItem item = SelectedItem as ReportRowItem;
            if (item == null) return;
            if (item.GridAction == null || item.EntityInfo == null) return;

            ResetColumnActionIndicators();
            SetRowAction(item.GridAction, item, item.EntityInfo);
        }

        /// <summary>
        /// Removes the underline, hand cursor and navigate handler from the selected row's
        /// TextBlock in every column.
        /// </summary>
        void ResetColumnActionIndicators() {
            foreach (DataGridColumn column in Columns) {
                TextBlock textBlock = column == null ? null : column.GetCellContent(SelectedItem) as TextBlock;
                if (textBlock == null) continue;
                textBlock.MouseLeftButtonUp -= RowNavigateActionHandler;
                textBlock.TextDecorations = null;
                textBlock.Cursor = Cursors.Arrow;
            }
        }

        #endregion

        /// <summary>
        /// Callback for action loads. A rowsCount of 0 means one row: SelectedRowActionsLoaded gets
        /// its headers (empty when none) and entity type and ID. Any other count means a group, and
        /// SelectedRowsActionsLoaded gets the group actions. The loaded values are then stored on
        /// the item and the links, menus and preview are updated.
        /// </summary>
        internal void ShowReportRowActions(ReportRowActions entityAction, GroupAction[] groupActions, int rowsCount, object targetItem) {
            if (rowsCount == 0) {
                if (SelectedRowActionsLoaded != null) SelectedRowActionsLoaded(entityAction != null ? entityAction.ActionHeaders : new ActionHeader[0],
                                                  (entityAction != null && entityAction.EntityInfo != null) ? entityAction.EntityInfo.EntityTypeName : null,
                                                  (entityAction != null && entityAction.EntityInfo != null) ? entityAction.EntityInfo.EntityID : null);
            }
            else {
                if (SelectedRowsActionsLoaded != null) SelectedRowsActionsLoaded(groupActions ?? new GroupAction[0]);
            }

            var column = GetFirstColumn();

            // targetItem must be a ReportRowItem or null; anything else makes the cast throw.
            ReportRowItem item = (ReportRowItem)targetItem;
            if (entityAction != null) {
                item.PreviewText = entityAction.Description;
                item.EntityInfo = entityAction.EntityInfo;
                item.RowActionHeaders = entityAction.ActionHeaders;
            }

            if (!isDisplayingGroupActions && item != null) {
                if (item.HasGridAction || ShowLinkOnHover)
                    ShowRowHyperlink(item);

                // If the row menu is open for the same entity, it is rebuilt from the newly loaded
                // actions.
                if (currentContextRowItem != null && rowContextMenu != null && rowContextMenu.IsShown) {
                    if (item.EntityActions != null && item.EntityActions.Length != 0
                        && item.EntityActions[0].EntityID == currentContextRowItem.EntityActions[0].EntityID
                        && item.EntityActions[0].EntityTypeName == currentContextRowItem.EntityActions[0].EntityTypeName) {
                        ShowRowContextMenu();
                    }
                }
            }

            if (previewControl != null && item != null) {
                UpdatePreview((ReportRowItem)targetItem);
            }

            // In group mode, several rows get the group actions menu and one row gets its own
            // action menu, anchored at its row.
            if (isDisplayingGroupActions) {
                if (rowsCount > 0) {
                    DisplayGroupContextMenu(groupActions, rowsCount);
                }
                else if (item != null) {
                    FrameworkElement actionIndicator = column.GetCellContent(item);
                    DataGridRow row = GetDataRowForElement(actionIndicator);
                    ShowElementContextMenu(row, item);
                }
            }
        }

        /// <summary>
        /// The preview loads in the folder given to InitializeGrid.
        /// </summary>
        void UpdatePreview(ReportRowItem reportRowItem) {
            if (previewControl != null) previewControl.ShowPreview(folderId, reportRowItem);
        }

        /// <summary>
        /// Only ReportColumn instances reach EditColumnHandler; custom and other columns are
        /// ignored.
        /// </summary>
        public override void EditColumn(DataGridColumn column) {
            if (EditColumnHandler != null) {
                var reportColumn = column as ReportColumn;
                if (reportColumn != null) {
                    var path = column.GetColumnFieldName();
                    var title = GetColumnTitleByPath(path).ToString();
                    EditColumnHandler(reportColumn);
                }
            }
        }

        /// <summary>
        /// As with EditColumn, only ReportColumn instances reach the handler.
        /// </summary>
        public override void DeleteColumn(DataGridColumn column) {
            if (DeleteColumnHandler != null) {
                var reportColumn = column as ReportColumn;
                if (reportColumn != null) {
                    var path = column.GetColumnFieldName();
                    var title = GetColumnTitleByPath(path).ToString();
                    DeleteColumnHandler(reportColumn);
                }
            }
        }

        /// <summary>
        /// A forced tooltip stays open, while other tooltips close. Several selected rows go to
        /// LoadGroupActions when it is set; otherwise the loader runs with ShowReportRowActions as
        /// its callback.
        /// </summary>
        public void RefreshPreview() {
            if (!forcedTooltipPreviewMode) {
                if (previewLayer != null) previewLayer.Close();
            }

            if (rowActionsLoader == null) return;

            if (LoadGroupActions != null && SelectedItems.Count > 1) {
                LoadGroupActions();
                return;
            }

            rowActionsLoader.LoadActions(SelectedItems, SelectedItem, ShowReportRowActions, FilterRowActions, ActionCategoriesToShow, FilterRowActionsByName, ActionsToShow);
        }

        /// <summary>
        /// Compares the effective mode before and after the change and rebuilds controls only when
        /// it differs. With Bottom configured, turning group actions on changes it to ElementMenu,
        /// so the bottom preview is removed and nothing new is created.
        /// </summary>
        void UpdatePreviewControls(Action action) {
            PreviewDisplayMode lastMode = PreviewMode;
            action();
            PreviewDisplayMode newMode = PreviewMode;
            if (lastMode == newMode) return;

            UnSubscribeFromPreview(lastMode);
            SubscribeToPreview(newMode);
        }

        void SubscribeToPreview() {
            SubscribeToPreview(PreviewMode);
        }

        /// <summary>
        /// The first switch shows row details only for Inline; the second creates the control for
        /// Bottom, Tooltip or RightSide. ElementMenu creates no control.
        /// </summary>
        void SubscribeToPreview(PreviewDisplayMode mode) {
            switch (mode) {
                case PreviewDisplayMode.Inline:
                    grid.RowDetailsTemplate = ReportDataGridResources.GridPreviewTemplate;
                    grid.RowDetailsVisibilityMode = DataGridRowDetailsVisibilityMode.VisibleWhenSelected;
                    break;
                default:
                    grid.RowDetailsVisibilityMode = DataGridRowDetailsVisibilityMode.Collapsed;
                    break;
            }

            switch (mode) {
                case PreviewDisplayMode.Bottom:
                    EnsurePreviewControl();
                    if (previewControl != null && SelectedItem != null) {
                        UpdatePreview((ReportRowItem)SelectedItem);
                    }
                    break;
                case PreviewDisplayMode.Tooltip:
                    // Every switch to Tooltip builds a new layer, and its preview control becomes
                    // previewControl.
                    previewLayer = new ReportPreviewToolTipLayer();
                    previewControl = previewLayer.PreviewControl;
                    previewControl.ShowActions = ShowRowActions;

                    // A forced tooltip shows at once over the selected row instead of waiting for
                    // a click.
                    if (forcedTooltipPreviewMode) {
                        if (SelectedItem != null) {
                            var column = GetFirstColumn();
                            if (column != null) {
                                FrameworkElement selected = column.GetCellContent(SelectedItem);
                                DataGridRow row = DataGridRow.GetRowContainingElement(selected);
                                GlobalRectangle rectangle = new GlobalRectangle(row);
                                rectangle.Clip = new GlobalRectangle(grid);
                                UpdatePreview((ReportRowItem)SelectedItem);
                                previewLayer.Show(rectangle);
                            }
                        }
                    }

                    break;
                case PreviewDisplayMode.RightSide:
                    EnsureRightSidePreviewControl();
                    break;
            }

            // A tooltip takes the stored size; a NaN previewWidth gives it automatic width.
            if (previewControl != null) {
                previewControl.ShowActions = ShowRowActions;
                if (mode == PreviewDisplayMode.Tooltip) {
                    previewControl.Height = previewHeight;
                    previewControl.Width = previewWidth;
                }
            }
        }

        void UnSubscribeFromPreview() {
            UnSubscribeFromPreview(PreviewMode);
        }

        /// <summary>
        /// Bottom and RightSide remove their control and Tooltip closes and drops its layer. Inline
        /// and ElementMenu need no teardown here, because the next subscribe collapses row details
        /// for non-Inline modes.
        /// </summary>
        void UnSubscribeFromPreview(PreviewDisplayMode mode) {
            switch (mode) {
                case PreviewDisplayMode.Bottom:
                    if (previewControl != null) RemovePreviewControl(mode);
                    break;
                case PreviewDisplayMode.Tooltip:
                    if (previewLayer != null) previewLayer.Close();
                    previewLayer = null;
                    previewControl = null;
                    break;
                case PreviewDisplayMode.RightSide:
                    if (previewControl != null) RemovePreviewControl(mode);
                    break;
            }
        }

        /// <summary>
        /// Turns the pixel preview height into star shares of LayoutRoot's height minus the 8-pixel
        /// splitter, so the ratio holds when the view resizes. A 508-pixel root and a preview
        /// height of 100 give 500 usable, 0.2* preview and 0.8* grid; before layout the rows are
        /// left as they are.
        /// </summary>
        void EnsurePreviewControl() {
            if (!double.IsNaN(previewHeight)) {
                if (LayoutRoot.ActualHeight > 0) {
                    var totalHeight = LayoutRoot.ActualHeight - 8;
                    if (totalHeight > 0) {
                        var relativePreviewHeight = previewHeight / totalHeight;
                        var relativeGridHeight = 1 - relativePreviewHeight;
                        // resolved size
                        rowDefinitionForGrid.Height = new GridLength(relativeGridHeight, GridUnitType.Star);
                        rowDefinitionForPreview.Height = new GridLength(relativePreviewHeight, GridUnitType.Star);
                    }
                }
            }

            // The splitter row is 8 pixels, matching the 8 subtracted above.
            if (horizontalSplitter.Visibility == Visibility.Collapsed) {
                rowDefinitionForSplitter.Height = new GridLength(8);
                horizontalSplitter.Visibility = Visibility.Visible;
            }

            // The bottom preview goes in LayoutRoot row 3, below the splitter row.
            if (previewControl == null) {
                previewControl = new ReportDataGridPreview();
                previewControl.SetValue(System.Windows.Controls.Grid.RowProperty, 3);
                previewControl.ShowActions = ShowRowActions;
                LayoutRoot.Children.Add(previewControl);
                previewControl.Loaded += OnPreviewControlLoaded;
            }
        }

        /// <summary>
        /// Creates the right-side preview in column 2 at previewWidth, or 200 when that is NaN, and
        /// shows the vertical splitter with a single subscription. Once laid out, the grid column
        /// takes the remaining star width, and a non-NaN ActionHeight is passed to the control.
        /// </summary>
        void EnsureRightSidePreviewControl() {
            if (previewControl == null) {
                var rightColumnWidth = double.IsNaN(previewWidth) ? 200 : previewWidth;
                columnDefinitionForPreview.Width = new GridLength(rightColumnWidth);

                previewControl = new ReportDataGridPreviewAlternate();
                previewControl.SetValue(System.Windows.Controls.Grid.ColumnProperty, 2);
                previewControl.BorderThickness = new Thickness(0, 1, 1, 1);
                this.LayoutRoot.Children.Add(previewControl);
                // The control reports its own action-height changes through this callback.
                previewControl.PropertiesChangedActionHandler = OnRightSidePreviewActionHeightChanged;
                previewControl.Loaded += OnPreviewControlLoaded;
            }

            if (verticalSplitter.Visibility == Visibility.Collapsed) {
                columnDefinitionForSplitter.Width = new GridLength(8);
                verticalSplitter.Visibility = System.Windows.Visibility.Visible;
                verticalSplitter.MouseLeftButtonUp -= OnSplitterMouseLeftButtonUp;
                verticalSplitter.MouseLeftButtonUp += OnSplitterMouseLeftButtonUp;
            }

            // size resolve
            if (!double.IsNaN(previewWidth)) {
                if (LayoutRoot.ActualWidth > 0) {
                    columnDefinitionForGrid.Width = new GridLength(1, GridUnitType.Star);
                    columnDefinitionForPreview.Width = new GridLength(previewWidth);
                }
            }

            if (!double.IsNaN(this.ActionHeight)) {
                previewControl.ActionHeight = this.ActionHeight;
            }
        }

        /// <summary>
        /// Reads the action height back from the control and reports it as a settings change.
        /// </summary>
        private void OnRightSidePreviewActionHeightChanged() {
            this.actionHeight = previewControl.ActionHeight;
            RaiseGridSettingsChanged();
            if (RefreshCallback != null)
                RefreshCallback();
        }

        /// <summary>
        /// Runs once per control. A Bottom preview that rendered with zero height gets the default
        /// height, or 100 when that default is NaN.
        /// </summary>
        void OnPreviewControlLoaded(object sender, RoutedEventArgs e) {
            previewControl.Loaded -= OnPreviewControlLoaded;
            if (this.PreviewMode == PreviewDisplayMode.Bottom) {
                // double.Epsilon is the smallest positive double, so this holds only for a height
                // of exactly zero.
                if (Math.Abs(0 - this.PreviewHeight) < double.Epsilon) {
                    if (double.IsNaN(DefaultPreviewHeight)) {
                        previewHeight = 100;
                    }
                    PreviewHeight = DefaultPreviewHeight;
                }
            }
        }

        /// <summary>
        /// Expects a non-null previewControl. Clears and removes it, shrinks the matching splitter
        /// and preview row or column to 0, and drops the reference.
        /// </summary>
        void RemovePreviewControl(PreviewDisplayMode mode) {
            previewControl.ClearPreview();
            if (LayoutRoot.Children.Contains(previewControl)) LayoutRoot.Children.Remove(previewControl);
            if (mode == PreviewDisplayMode.Bottom) {
                rowDefinitionForSplitter.Height = new GridLength(0);
                rowDefinitionForPreview.Height = new GridLength(0);

                horizontalSplitter.Visibility = Visibility.Collapsed;
            }
            else if (mode == PreviewDisplayMode.RightSide) {
                columnDefinitionForSplitter.Width = new GridLength(0);
                columnDefinitionForPreview.Width = new GridLength(0);

                verticalSplitter.Visibility = Visibility.Collapsed;
            }

            previewControl = null;
        }

        /// <summary>
        /// An empty result becomes a single "No Actions" item, so the menu still opens.
        /// </summary>
        void DisplayGroupContextMenu(GroupAction[] groupActions, int entitiesCount) {
            ContextMenuItem[] actions = ContextMenuItemsBuilder.BuildGroupActions(groupActions, entitiesCount, folderId);

            var root = new ContextMenuItem();
            foreach (var item in actions ?? new ContextMenuItem[0])
                root.Items.Add(item);

            if (root.Items.Count == 0)
                root.Items.Add(new ContextMenuItem("No Actions"));

            DisplayActionItems(root);
        }

        /// <summary>
        /// An empty root shows nothing. The menu is anchored to the grid, and kept in
        /// groupActionsMenu so turning group actions off can hide it; its close button hides it and
        /// clears that field.
        /// </summary>
        public void DisplayActionItems(ContextMenuItem root) {
            if (root.Items.Count == 0) return;
            GlobalRelativePoint target = GlobalRelativePoint.Create(grid, double.NaN, double.NaN, -100, double.NaN);

            groupActionsMenu = new ContextMenuView(root);
            groupActionsMenu.HorizontalAlignment = HorizontalAlignment.Right;
            groupActionsMenu.VerticalAlignment = VerticalAlignment.Center;
            groupActionsMenu.HasCloseButton = true;
            groupActionsMenu.HasTitle = true;
            groupActionsMenu.Title = "Group Actions";
            groupActionsMenu.Highlighted = true;
            groupActionsMenu.HasRightConnector = false;
            groupActionsMenu.HasLeftConnector = false;
            groupActionsMenu.HasTopConnector = false;
            groupActionsMenu.HasBottomConnector = false;
            groupActionsMenu.StickTo = target;
            groupActionsMenu.MenuClosedFromButton += (mv) => {
                mv.Hide();
                groupActionsMenu = null;
            };
            groupActionsMenu.Show();
        }

        /// <summary>
        /// Needs an element, action headers and entity info; without any of them no menu appears.
        /// Whether navigation opens a new window is decided by Extenders.ShouldNavigateInNewWindow
        /// for this grid.
        /// </summary>
        void ShowElementContextMenu(FrameworkElement element, ReportRowItem reportRowItem) {
            if (element == null) return;
            if (reportRowItem == null) return;

            if (ArrayUtilities.IsEmpty(reportRowItem.RowActionHeaders)) return;
            if (reportRowItem.EntityInfo == null) return;

            bool shouldNavigateInNewWindow = Extenders.ShouldNavigateInNewWindow(this);

            ContextMenuItem[] actions = ContextMenuItemsBuilder.BuildActions(reportRowItem.RowActionHeaders, reportRowItem.EntityInfo.EntityTypeName,
                                                                             reportRowItem.EntityInfo.EntityID, folderId, false, true, shouldNavigateInNewWindow);
            ContextMenuView menu = new ContextMenuView(actions);
            menu.HorizontalAlignment = HorizontalAlignment.Left;
            menu.VerticalAlignment = VerticalAlignment.Center;
            menu.HasTitle = false;
            menu.Highlighted = true;
            menu.HasIcons = false;
            menu.AutoCloseMenu = true;
            menu.AutoHideMenu = true;
            menu.ShowAtLeft(element);
        }

        /// <summary>
        /// The leftmost visible report or custom column by DisplayIndex, so user reordering changes
        /// which column shows row links.
        /// </summary>
        DataGridColumn GetFirstColumn() {
            var column = this.grid.Columns
                .Where(c => (c is ReportColumn || c is ReportCustomColumn) && c.Visibility == Visibility.Visible)
                .OrderBy(c => c.DisplayIndex)
                .FirstOrDefault();
            return column;
        }

        /// <summary>
        /// Matches only visible ReportColumn instances by binding path; custom columns are not
        /// found here.
        /// </summary>
        DataGridColumn GetColumn(string field) {
            var column = grid.Columns.OfType<ReportColumn>()
                .Where(c => c.Visibility == Visibility.Visible && c.Binding.Path.Path == field)
                .FirstOrDefault();
            return column;
        }

        /// <summary>
        /// Walks up from the cell content to its DataGridCell; returns null when the column or its
        /// content is missing.
        /// </summary>
        DataGridCell GetCell(string columnField, DataGridRow dataGridRow) {
            DataGridCell cell = null;
            DataGridColumn column = GetColumn(columnField);
            if (column != null) {
                FrameworkElement element = column.GetCellContent(dataGridRow);
                if (element != null)
                    cell = element.GetVisualAncestors().OfType<DataGridCell>().FirstOrDefault();
            }
            return cell;
        }

        /// <summary>
        /// Falls back to 22 pixels when the theme gives NaN for GridRow.MinHeight.
        /// </summary>
        internal static double RowMinHeight {
            get {
                double height = ThemeManager.Instance.GetThemeDouble("GridRow.MinHeight");
                if (double.IsNaN(height))
                    return 22;
                return height;
            }
        }

        public static TextBlock GetCellTextBlock(object item, DataGridColumn column) {
            return GetCellItem<TextBlock>(item, column);
        }

        /// <summary>
        /// Returns the cell content when it is a T; otherwise the first direct child of a Panel
        /// whose exact type is T, so subclasses of T don't match. A null item gives null.
        /// </summary>
        public static T GetCellItem<T>(object item, DataGridColumn column) where T : class {
            if (item == null)
                return default(T);

            var textBlock = column.GetCellContent(item) as T;

            if (textBlock == null) {
                var container = column.GetCellContent(item) as Panel;
                if (container != null) {
                    var children = container.Children;
                    textBlock = children.Where(x => x.GetType() == typeof(T)).FirstOrDefault() as T;
                }
            }

            return textBlock;
        }

        /// <summary>
        /// Describes only sorted or grouped columns; AllowGroup is true exactly when the column has
        /// a grouping order, and -1 means ungrouped.
        /// </summary>
        public ReportColumnInfo[] GetViewColumns() {
            List<ReportColumnInfo> viewColumns = new List<ReportColumnInfo>();

            foreach (var column in Grid.Columns.OfType<DataGridBoundColumn>()) {
                ReportColumnInfo info = null;
                SortOrder sortMode = GetColumnSortMode(column);
                int groupingOrder = GetGroupOrder(column);

                if (sortMode != SortOrder.Unknown || groupingOrder != -1) {
                    info = new ReportColumnInfo();
                    info.SortingOrder = sortMode;
                    info.AllowGroup = groupingOrder != -1;
                    info.GroupingOrder = groupingOrder;
                    info.FieldName = column.GetPathFromBinding();
                }

                if (info != null) viewColumns.Add(info);
            }

            return viewColumns.ToArray();
        }

        /// <summary>
        /// Adds report-column properties to the base column info; ApplyDataGridColumnInfo copies
        /// the same set back, so the two lists must stay matched.
        /// </summary>
        protected override DataGridColumnInfo GetDataGridColumnInfo(DataGridColumn column) {
            DataGridColumnInfo info = base.GetDataGridColumnInfo(column);
            if (column is ReportColumn) {
                ReportColumn reportColumn = (ReportColumn)column;
                info.FullTypeName = reportColumn.FullTypeName;
                info.CanUserGroup = reportColumn.CanUserGroup;
                info.CanUserFilter = reportColumn.CanUserFilter;
                info.CanUserSort = reportColumn.CanUserSort;
                info.IsVisible = reportColumn.IsVisible;
                info.Wrapping = reportColumn.Wrapping;
                info.DateTimeFormat = reportColumn.DateTimeFormat;
                info.NumberFormat = reportColumn.NumberFormat;
                info.StringFormat = reportColumn.StringFormat;
                info.Alignment = reportColumn.TextAlignment;
            }

            return info;
        }

        /// <summary>
        /// Copies back the fields that GetDataGridColumnInfo saved, and only onto ReportColumn
        /// instances.
        /// </summary>
        protected override void ApplyDataGridColumnInfo(DataGridColumn column, DataGridColumnInfo columnInfo) {
            base.ApplyDataGridColumnInfo(column, columnInfo);

            if (column is ReportColumn) {
                ReportColumn reportColumn = column as ReportColumn;
                reportColumn.FullTypeName = columnInfo.FullTypeName;
                reportColumn.CanUserGroup = columnInfo.CanUserGroup;
                reportColumn.CanUserFilter = columnInfo.CanUserFilter;
                reportColumn.CanUserSort = columnInfo.CanUserSort;
                reportColumn.IsVisible = columnInfo.IsVisible;
                reportColumn.Wrapping = columnInfo.Wrapping;
                reportColumn.DateTimeFormat = columnInfo.DateTimeFormat;
                reportColumn.NumberFormat = columnInfo.NumberFormat;
                reportColumn.StringFormat = columnInfo.StringFormat;
                reportColumn.TextAlignment = columnInfo.Alignment;
            }
        }

        /// <summary>
        /// ApplyTemplate makes the template parts exist before NormalElement is searched for. The
        /// totals element is hidden unless ShowGroupSummary is on and Aggregations is set.
        /// </summary>
        void UpdateReportGridTotals() {
            grid.ApplyTemplate();

            FrameworkElement totalsElement = grid.GetVisualDescendants().FirstOrDefault(obj => {
                return obj is FrameworkElement && ((FrameworkElement)obj).Name == "NormalElement";
            }) as FrameworkElement;

            if (totalsElement != null) {
                totalsElement.Visibility = Visibility.Collapsed;
                if (ShowGroupSummary && Aggregations != null) {
                    totalsElement.Visibility = Visibility.Visible;
                    totalsElement.DataContext = GetTotalAggregations();
                }
            }
        }

        /// <summary>
        /// Takes the last Total row named "Total"; for each subtotal, finds the output column with
        /// its OutputName and yields the first intersection of that row and column. Values are
        /// yielded lazily in subTotalFields order, and subtotals without a matching column are
        /// skipped.
        /// </summary>
        IEnumerable<AggregationView> GetTotalAggregations() {
            if (Aggregations == null) yield break;

            var totalRow = Aggregations.Rows.LastOrDefault(item => item.DimensionType == DataDimensionType.Total && item.Name == "Total");
            if (totalRow != null) {
                foreach (var subTotal in subTotalFields) {
                    var totalColumn = Aggregations.Columns.FirstOrDefault(item => item.Name == subTotal.OutputName);
                    if (totalColumn != null) {
                        foreach (var data in Aggregations.IntersectionData) {
                            if (data.Column.DimensionId == totalColumn.DimensionId && data.Row.DimensionId == totalRow.DimensionId) {
                                yield return new AggregationView(subTotal, data.ComputedValue);
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the Tag info of every tracked header; a header whose data context is not a
        /// group gets an empty count and no summaries.
        /// </summary>
        void UpdateReportGroupSummaries() {
            if (CollectionView != null && CollectionView.Groups != null) {
                foreach (var item in CollectionView.Groups) {
                    var group = (CollectionViewGroup)item;
                    var countAggregation = GetCountAggregations(group);
                    var aggregations = GetAggregations(group);
                }
            }

            foreach (DataGridRowGroupHeader header in groupHeaders) {
                var info = header.Tag as ReportGroupHeaderInfo;
                if (info != null) {
                    CollectionViewGroup group = header.DataContext as CollectionViewGroup;
                    if (group != null) {
                        info.CountAggregationView = GetCountAggregations(group);
                        info.SummaryAggregations = GetAggregations(group);
                    }
                    else {
                        info.CountAggregationView = new AggregationView(null, null);
                        info.SummaryAggregations = new AggregationView[0];
                    }
                }

                UpdateRowGroupHeaderSize(header);
            }
        }

        /// <summary>
        /// The first output column serves as the count series; null when Aggregations is unset.
        /// </summary>
        AggregationView GetCountAggregations(CollectionViewGroup group) {
            if (Aggregations == null) return null;
            string series = Aggregations.Columns[0].Name;
            return new AggregationView(null, BuildAggregatedDataItem(group, series), true);
        }

        /// <summary>
        /// One view per subtotal, built lazily in subTotalFields order.
        /// </summary>
        IEnumerable<AggregationView> GetAggregations(CollectionViewGroup group) {
            foreach (var subTotal in subTotalFields) {
                yield return new AggregationView(subTotal, BuildAggregatedDataItem(group, subTotal.OutputName));
            }
        }

        /// <summary>
        /// Looks up the group's path in the chart source and returns the entry in that series whose
        /// label equals the group's name. A Boston group under East looks up ["East", "Boston"] and
        /// takes the "Amount" entry labelled "Boston".
        /// </summary>
        AggregatedDataItem BuildAggregatedDataItem(CollectionViewGroup group, string series) {
            if (aggregationsSource == null) return null;

            AggregatedDataItem aggregatedData = null;

            var path = BuildGroupPath(group);
            var item = aggregationsSource.GetItem(path);
            if (item.ContainsKey(series)) {
                var items = item[series];
                aggregatedData = items.FirstOrDefault(i => i.Label == GetGroupName(group));
            }

            return aggregatedData;
        }

        /// <summary>
        /// Cached from the theme in UpdateStyleKey; used while inline editing is on.
        /// </summary>
        Style editingCellStyle;

        /// <summary>
        /// Loads the XAML only once, guarded by _contentLoaded, and fills the element fields by
        /// name; renaming an element in the XAML requires the matching FindName to change too.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/welnotec.controls;component/ReportDesigner/ReportGridView.xaml", System.UriKind.Relative));
            this.LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            this.rowDefinitionForGrid = ((System.Windows.Controls.RowDefinition)(this.FindName("rowDefinitionForGrid")));
            this.rowDefinitionForSplitter = ((System.Windows.Controls.RowDefinition)(this.FindName("rowDefinitionForSplitter")));
            this.rowDefinitionForPreview = ((System.Windows.Controls.RowDefinition)(this.FindName("rowDefinitionForPreview")));
            this.columnDefinitionForGrid = ((System.Windows.Controls.ColumnDefinition)(this.FindName("columnDefinitionForGrid")));
            this.columnDefinitionForSplitter = ((System.Windows.Controls.ColumnDefinition)(this.FindName("columnDefinitionForSplitter")));
            this.columnDefinitionForPreview = ((System.Windows.Controls.ColumnDefinition)(this.FindName("columnDefinitionForPreview")));
            this.grid = ((System.Windows.Controls.DataGrid)(this.FindName("grid")));
            this.NoDataText = ((System.Windows.Controls.TextBlock)(this.FindName("NoDataText")));
            this.horizontalSplitter = ((System.Windows.Controls.GridSplitter)(this.FindName("horizontalSplitter")));
            this.verticalSplitter = ((System.Windows.Controls.GridSplitter)(this.FindName("verticalSplitter")));
        }

        #region Variables
        ReportRowsActionsLoader rowActionsLoader;
        /// <summary>
        /// Set when a grid is built from ReportRow values; while set, the DataSource setter accepts
        /// only null.
        /// </summary>
        ReportRowDataSource dataSource;
        /// <summary>
        /// Folder context for menus, previews and commands, given to InitializeGrid.
        /// </summary>
        string folderId;
        bool showActions;
        bool isDisplayingGroupActions;
        /// <summary>
        /// The current preview control: the row-details element, the bottom or right-side control,
        /// or the tooltip layer's control, depending on the mode.
        /// </summary>
        ReportRowView previewControl;
        /// <summary>
        /// Exists only while the effective mode is Tooltip.
        /// </summary>
        ReportPreviewToolTipLayer previewLayer;
        /// <summary>
        /// The configured mode; PreviewMode gives the effective one.
        /// </summary>
        PreviewDisplayMode previewMode;
        bool forcedTooltipPreviewMode;
        /// <summary>
        /// Protected so that derived grids can ignore the descriptors' visibility, sort, group and
        /// filter settings.
        /// </summary>
        protected bool ignoreColumnVisibilitySetting;
        protected bool ignoreColumnSortSetting;
        protected bool ignoreColumnGroupSetting;
        protected bool ignoreColumnFilterSettings;
        System.Windows.Threading.DispatcherTimer delayedSelectionTimer;
        Output aggregations;
        ChartSource aggregationsSource;
        double rowMinHeight;
        /// <summary>
        /// Number of upcoming grid size changes to ignore after a forced preview-mode switch.
        /// </summary>
        int suspendedSizeChanged;
        NavigateBehavior navigateBehavior;

        public Action<ReportColumn> EditColumnHandler;
        public Action<ReportColumn> DeleteColumnHandler;

        /// <summary>
        /// NaN means no fixed width: a tooltip takes the grid width and the right-side preview
        /// takes 200.
        /// </summary>
        double previewWidth = double.NaN;
        double previewHeight = 100;
        double actionHeight = 100;

        List<SubCalcFieldDefinition> subTotalFields = new List<SubCalcFieldDefinition>();

        /// <summary>
        /// Defaults to false; each change updates AllowMultipleSelection through
        /// OnAllowGroupActionsChanged.
        /// </summary>
        public static readonly DependencyProperty AllowGroupActionsProperty = DependencyProperty.Register("AllowGroupActions", typeof(bool), typeof(ReportGridView),
                                                            new PropertyMetadata(false, OnAllowGroupActionsChanged));

        ContextMenuView groupActionsMenu;
        /// <summary>
        /// Receives the action headers, entity type name and entity ID of a single loaded row.
        /// </summary>
        public Action<ActionHeader[], string, string> SelectedRowActionsLoaded;
        public Action<GroupAction[]> SelectedRowsActionsLoaded;
        protected Grid LayoutRoot;
        internal System.Windows.Controls.RowDefinition rowDefinitionForGrid;
        internal System.Windows.Controls.RowDefinition rowDefinitionForSplitter;
        internal System.Windows.Controls.RowDefinition rowDefinitionForPreview;
        internal System.Windows.Controls.ColumnDefinition columnDefinitionForGrid;
        internal System.Windows.Controls.ColumnDefinition columnDefinitionForSplitter;
        internal System.Windows.Controls.ColumnDefinition columnDefinitionForPreview;
        private DataGrid grid;
        protected TextBlock NoDataText;
        protected System.Windows.Controls.GridSplitter horizontalSplitter;
        protected System.Windows.Controls.GridSplitter verticalSplitter;
        private bool _contentLoaded;

        /// <summary>
        /// Headers currently loaded in the grid; the row-group load and unload handlers keep this
        /// list in step.
        /// </summary>
        List<DataGridRowGroupHeader> groupHeaders = new List<DataGridRowGroupHeader>();

        bool filterRowActions = false;
        bool filterRowActionsByName = false;
        #endregion
    }
}
