/*
 * Renders a loaded report into the viewer's tab control. RenderReport is the entry point. It picks
 * the view to show and falls back to the report's default view when the requested one has no
 * content. It then rebuilds the chart tabs, works out which tabs are visible, calls the renderer
 * for the chosen view, sets up the pager and raises change notifications. RenderGridMode rebuilds
 * the grid's row source and keeps the selection by row id. UpdateTabsVisibility decides which tabs
 * show and which is selected. InitializeChartViews recreates one tab per report-defined chart.
 * Several fields carry state between these methods: currentView, showAllReportDefinedViews,
 * rebuildingTabs, gridDataSource and chartSource.
 */
namespace Welnotec.Components.Page.ReportViewer
{
    #region using
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Collections.ObjectModel;
    using System.Windows.Media;
    using System.Windows.Browser;
    using System.Linq;

    using NorbeTix.UI.Controls;
    using NorbeTix.UI.Controls.Matrix;
    using DecisionsFramework.Design.Properties;
    using NorbeTix.UI.Controls.DataGrid;
    using NorbeTix.UI.Actions;
    using NorbeTix.UI.Controls.Charting;
    using DecisionsFramework.Design.Report.Service.Comunication;
    using DecisionsFramework.Design.Report;
    using DecisionsFramework.Utilities;
    using NorbeTix.UI;
    using DecisionsFramework.Design.Report.Matrix;
    using Welnotec.Controls.Actions.Interfaces;

    using Welnotec.Controls.ReportDesigner;
    using Welnotec.Core;
    using Welnotec.Components.Page.ReportViewer.Controls;
    using NorbeTix.UI.Forms;
    using DecisionsFramework.Design.Report.Service.Comunication._2007._06;
    using DecisionsFramework.Design.Report.SubcalcFields;

    #endregion

    public partial class ReportViewerPart: SilverPart, IRunFlowHandler
    {
        #region core functionality

        void RenderReport()
        {
            // Without a context or view context, only the error panel is shown and nothing else is
            // touched, so the tabs, grid and pager keep whatever the previous render left.
            if (reportContextInfo == null || reportContextInfo.ReportViewContext == null)
            {
                // Every step after this early return can rely on
                // reportContextInfo.ReportViewContext being non-null.
                errorContainer.Visibility = Visibility.Visible;
                return;
            }

            else
            {
                errorContainer.Visibility = Visibility.Collapsed;
            }

            ReportViewContext ReportViewContext = reportContextInfo.ReportViewContext;

            //make all view tabs visible by default, we will correct this later
            tabReport.Visibility = Visibility.Visible;
            // UpdateTabsVisibility later collapses the tab control itself when no view remains;
            // the inner containers start visible here.
            blurbList.Visibility = Visibility.Visible;
            textModeGrid.Visibility = Visibility.Visible;
            cellsList.Visibility = Visibility.Visible;

            //this is a hack to get datagrid to set its items, in case it was set to empty source before
            //it holds its last items source
            //its just a ui control
            rebuildingTabs = true;
            // rebuildingTabs is true only while the old chart tabs are removed and the selection
            // cleared; the chart tabs are created again by InitializeChartViews further down.
            tabReport.SelectedItem = null;
            tabReport.Items.RemoveAll(ChartTabPredicate);
            tabReport.SelectedItem = null; // WPF selects a neighbour of a tab removed while none is selected
            rebuildingTabs = false;

            // All tab items start visible. Which of them can be selected is decided in
            // UpdateTabsVisibility through the available view flags and SelectedItem.
            tiGrid.Visibility = Visibility.Visible;
            tiMatrix.Visibility = Visibility.Visible;
            tiBlurbView.Visibility = Visibility.Visible;
            tiTextView.Visibility = Visibility.Visible;
            tiStackedView.Visibility = Visibility.Visible;
            tiCalendarView.Visibility = Visibility.Visible;
            tiCellsView.Visibility = Visibility.Visible;
            

            // The matrix host takes its column, row and item sizing from this part's properties on
            // every render, so changes to those properties apply on the next render.
            matrixOutputHost.ColumnSizeMode = ColumnSizeMode;
            matrixOutputHost.MinimumColumnWidth = MinimumColumnWidth;
            matrixOutputHost.ColumnDesiredWidth = ColumnDesiredWidth;

            matrixOutputHost.RowSizeMode = RowSizeMode;
            matrixOutputHost.MinimumRowHeight = MinimumRowHeight;
            matrixOutputHost.RowDesiredHeight = RowDesiredHeight;

            matrixOutputHost.ItemSizeMode = ItemSizeMode;
            matrixOutputHost.ItemWidth = ItemWidth;
            matrixOutputHost.ItemHeight = ItemHeight;
            matrixOutputHost.ItemsAcrossIntersection = ItemsAcrossIntersection;

            // This flag is reset on every render. It becomes true only when the requested view is
            // replaced by the report's default, and then UpdateTabsVisibility ignores the
            // ReportViews restriction.
            showAllReportDefinedViews = false;
            // The report's own default view is looked up first so it can replace a requested view
            // that turns out to be empty.
            Views reportDefinedView = GetViewByReportView(ReportViewContext.DefaultView);
            // In drill-down mode, or when there is no result, the requested view is kept as is.
            // Otherwise a view whose content is missing is reset to None. Example: currentView
            // Data with zero rows becomes None.
            if (ReportViewContext.ReportViewResult != null && !isInDrillDownMode)
            {
                if (currentView == Views.Data && ArrayUtilities.IsEmpty(ReportViewContext.ReportViewResult.Rows))
                {
                    //we are suppose to render gird view but the view contain no rows - lets render the normal view
                    currentView = Views.None;
                }
                else if (currentView == Views.Matrix && null == ReportViewContext.MatrixOutput)
                {
                    currentView = Views.None;
                }
                else if (currentView == Views.Tiles && !ReportViewContext.HasTiles)
                {
                    currentView = Views.None;
                }
                else if (currentView == Views.Charts && ArrayUtilities.IsEmpty(ReportViewContext.Charts))
                {
                    currentView = Views.None;
                }
                else if (currentView == Views.Blurb && ArrayUtilities.IsEmpty(ReportViewContext.ReportViewResult.BlurbOutput))
                {
                    currentView = Views.None;
                }
                else if (currentView == Views.Text && ArrayUtilities.IsEmpty(ReportViewContext.ReportViewResult.TextOutput))
                {
                    currentView = Views.None;
                }
                else if (currentView == Views.Calendar && !ReportViewContext.HasCalendar)
                {
                    currentView = Views.None;
                }
                else if (currentView == Views.Cells && null == ReportViewContext.ReportViewResult.ReportCells)
                {
                    currentView = Views.None;
                }
            }
            // This branch also runs when currentView was already None. Example: a Data request on
            // an empty result ends up showing the report's DefaultView, with every report-defined
            // view allowed.
            if (currentView == Views.None)
            {
                currentView = reportDefinedView;
                showAllReportDefinedViews = true;
            }

            // Must be built before InitializeChartViews below, because charts that do not use
            // totals are set up from this aggregation source.
            chartSource = new ChartSource(reportContextInfo.ReportViewContext.ReportAggregationData);

            if (reportSelector != null)
                reportSelector.RefreshSelection(reportContextInfo.ReportViewContext.ReportId, reportContextInfo.ReportViewContext.ReportName, reportContextInfo.IsSnapshot);

            // A Cells view without a cells template moves to the grid only when Data is among the
            // allowed ReportViews flags; otherwise it stays Cells.
            if(currentView == Views.Cells && !reportContextInfo.ReportViewContext.ShowCellsTemplate)
                if (0 != (int)(ReportViews & Views.Data))
                    currentView = Views.Data;

            // Same fallback for Tiles when the context has no tiles. This can apply after the
            // default-view substitution above, which the earlier check does not cover.
            if (currentView == Views.Tiles && !reportContextInfo.ReportViewContext.HasTiles)
                if (0 != (int)(ReportViews & Views.Data))
                    currentView = Views.Data;
                                    
            // The shared viewer context gets the resolved view before the tabs and renderers run.
            reportViewerContext.CurrentView = currentView;

            // Chart tabs have to exist before UpdateTabsVisibility, which may select the first
            // chart tab.
            InitializeChartViews();

            UpdateTabsVisibility();

            // The search text is restored with PerformIncrementalSearch detached. The -= / += pair
            // leaves exactly one subscription, however many times the report is rendered.
            incrementalSearch.Searched -= PerformIncrementalSearch;
            if (reportContextInfo.ReportViewContext != null)
                incrementalSearch.UpdateSearchText(reportContextInfo.Configuration.TextFilter);
            else
                incrementalSearch.UpdateSearchText(null);
            incrementalSearch.Searched += PerformIncrementalSearch;

            // Grid properties are updated whenever the grid view is enabled, even if another view
            // is about to be rendered.
            if (IsGridViewEnabled) UpdateGridProperties();

            // Exactly one renderer runs. If currentView matches none of these (for example a None
            // default view), no view content is rendered.
            if (currentView == Views.Data)
                RenderGridMode();
            else if (currentView == Views.Blurb)
                RenderBlurbView();
            else if (currentView == Views.Text)
                RenderTextView(textModeGrid);
            else if (currentView == Views.Cells)
                RenderCellsView();
            else if (currentView == Views.Calendar)
                RenderCalendarView();
            else if (currentView == Views.Matrix)
                RenderMatrixView();
            else if (currentView == Views.Tiles)
                RenderTilesView();
            else if (currentView == Views.Charts)
            {
                DisplayChartView();
            }

            //setup the data pager
            if (tabReport.SelectedItem != null && (currentView == Views.Data || currentView == Views.Blurb || currentView == Views.Text || currentView == Views.Cells))
            {
                // The pager is set up only for the row-based views (Data, Blurb, Text, Cells),
                // only when a tab is selected and only when RowsPerPage has a value.
                if(reportContextInfo.RowsPerPage.HasValue)
                {
                                            
                    // Example: RowsPerPage 25 and DataViewRowCount 120 give a pager with PageSize
                    // 25 and ItemCount 120. The server's PageCount and UnknownPageCount flag are
                    // passed on unchanged.
                    dataPager.PageSize = reportContextInfo.RowsPerPage.GetValueOrDefault();

                    dataPager.ItemCount = (int)reportContextInfo.ReportViewContext.DataViewRowCount;
                    dataPager.PageIndex = reportContextInfo.ReportViewContext.PageIndex;
                    dataPager.UpdatePager(dataPager.PageIndex, reportContextInfo.ReportViewContext.PageCount, reportContextInfo.ReportViewContext.UnknownPageCount);
                                            
                    // Detaching first keeps a single page-change subscription across repeated
                    // renders.
                    dataPager.PageIndexChanged -= OnDataPagerPageIndexChanged;
                    dataPager.PageIndexChanged += OnDataPagerPageIndexChanged;
        
                }
               
                            }

            //fire the changed events
            OnPropertyChanged("IsNoControlVisible");
            // These notifications let bindings that depend on the newly loaded context, such as
            // toolbar buttons, chart counts and filter counts, refresh their values.
            OnPropertyChanged("IsSaveReportButtonVisible");
            OnPropertyChanged("IsSaveAsReportButtonVisible");
            OnPropertyChanged("IsSaveSnapshotButtonVisible");
            OnPropertyChanged("GridGroupsVisibility");
            OnPropertyChanged("IsGroupExpanderButtonVisible");
            OnPropertyChanged("AreChartButtonsVisible");
            OnPropertyChanged("IsAddChartButtonVisible");
            OnPropertyChanged("IsRemoveChartButtonVisible");
            OnPropertyChanged("HasMatrix");
            OnPropertyChanged("IsRTEButtonVisible");
            OnPropertyChanged("RuntimeFiltersCount");
            OnPropertyChanged("ChartsCount");

            // A new tooltip preview layer is created on each render in Tooltip mode, and
            // previewControl is replaced by that layer's control.
            if (PreviewDisplayMode == PreviewDisplayMode.Tooltip)
            {
                previewLayer = new ReportPreviewToolTipLayer();
                previewControl = previewLayer.PreviewControl;
            }

            // The viewer context is marked initialized only after the view, tabs and pager are
            // set.
            reportViewerContext.IsInitialized = true;

            UpdateReportFavoriteState();

            // Runtime filters pop up on their own only in Form mode; other modes leave showing
            // them to the user.
            if (reportContextInfo.ReportViewContext.HasRuntimeFilters && ShowFiltersMode == ShowFiltersMode.Form)
            {
                ShowRTEFilters();
            }

            // The notice appears only when the context pages automatically and there is more than
            // one page. Example: 50 rows per page and 120 rows read "50 items per page. 120 total
            // items."
            if (reportContextInfo.ReportViewContext.AutoPaging && reportContextInfo.ReportViewContext.PageCount > 1)
            {
                AutoPagingTextBlock.Text = string.Format("This report is being paged automatically. {0} items per page. {1} total items.", 
                    reportContextInfo.RowsPerPage.GetValueOrDefault(), reportContextInfo.ReportViewContext.DataViewRowCount);
                AutoPagingInfoHost.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Group actions start disabled on every grid render.
        /// </summary>
        void RenderGridMode()
        {
            AllowGroupActions = false;
            // The matrix is flagged for reload only when Matrix is an allowed view and the context
            // actually has a matrix.
            bool renderMatrix = 0 != (int)(ReportViews & Views.Matrix) && reportContextInfo.ReportViewContext.HasMatrix;
            bool renderCharts = 0 != (int)(ReportViews & Views.Charts);

            // Both grid handlers are detached before the grid is reinitialized.
            grid.GridSettingsChanged -= OnGridSettingsChanged;
            grid.PropertyChanged -= OnGridPropertyChanged;

            grid.ShowGroupSummary = false;

            //we need this on refresh only
            int oldIndex = -1;
            // Before the source is replaced, the selected row's RowId and those of its neighbours
            // are kept. Example: index 3 of 10 rows keeps the ids at indexes 3, 2 and 4. Index 0
            // keeps no upper neighbour, and the last row keeps no lower one.
            int oldRowId = -1, oldUpRowId = -1, oldDownRowId = -1;
            if (grid.SelectedItem != null)
            {
                oldIndex = grid.SelectedIndex;
                if (oldIndex > -1)
                {
                    oldRowId = gridDataSource[oldIndex].RowId;
                    if (oldIndex > 0)
                    {
                        oldUpRowId = gridDataSource[oldIndex - 1].RowId;
                    }
                    if (oldIndex + 1 < this.gridDataSource.Count)
                    {
                        oldDownRowId = gridDataSource[oldIndex + 1].RowId;
                    }
                }
            }
            else
            {
                // With nothing selected, the RowId from the saved grid row settings is used, or -1
                // when there are none.
                oldRowId = gridRowIndexSettings != null ? gridRowIndexSettings.RowId : -1;
            }

            //this is absolutley neccessery to do what we need to do with report preview scrolling etc
            if (reportContextInfo.ReportViewContext != null && reportContextInfo.ReportViewContext.ReportViewResult != null)
            {
                // A new collection is built from the result rows, so selection has to be restored
                // by RowId rather than by object or index.
                gridDataSource = new ObservableCollection<ReportRow>(reportContextInfo.ReportViewContext.ReportViewResult.Rows);

                //the loaded event is needed for the context menu to be opened on click as follows:
                //if we don't have a context menu release selection. if we do then keep selection and do not select the clicked row.
                if (!(this.SaveGridSettingsMode == SettingsSaveMode.No))
                {
                    // The Loaded handler is wired only when grid settings are saved, and detaching
                    // first keeps it to a single subscription.
                    grid.Loaded -= OnGridLoaded;
                    grid.Loaded += OnGridLoaded;
                }
                //this should be here and at this point
                grid.ShowGroupSummary = reportContextInfo.ReportViewContext.HasSubTotals;
                // The group summary flag is set just before initialization so the grid builds its
                // sub-total rows from the context's SubTotals.
                grid.InitializeGrid(reportContextInfo.Columns, gridDataSource, FolderId, reportContextInfo.Groups,
                    reportContextInfo.ReportViewContext.SubTotals, reportContextInfo.Sorts);
                grid.Aggregations = reportContextInfo.ReportViewContext.ReportAggregationData;
            }
            else
            {
                // With no result, the grid gets an empty source, no columns and no groups,
                // sub-totals or sorts.
                gridDataSource = new ObservableCollection<ReportRow>();
                grid.InitializeGrid(new ReportColumnInfo[0], gridDataSource, FolderId, null, null, null);
            }

            // When CanAddColumns is null, CanEditColumns keeps its current value. When it is true,
            // the edit and delete handlers are wired and the quick-add link is shown.
            if (reportContextInfo.CanAddColumns != null)
            {
                grid.CanEditColumns = reportContextInfo.CanAddColumns.GetValueOrDefault();
                if (grid.CanEditColumns)
                {
                    grid.EditColumnHandler = EditReportColumn;
                    grid.DeleteColumnHandler = DeleteReportColumn;
                    lnkQuickAddColumn.Visibility = Visibility.Visible;
                }
            }

            // The grid calls SmartRefreshAction when it needs a refresh.
            grid.RefreshCallback = SmartRefreshAction;

            grid.LoadGroupActions -= OnGridLoadGroupActions;
            if (reportContextInfo.ReportViewContext != null)
            {
                var groupAction = reportContextInfo.ReportViewContext.GroupActionBehavior;
                
                // The handler is detached above on every grid render, so repeated renders of a
                // flow report keep exactly one handler.
                if (ReportGroupActionBehavior.OpenFlow == groupAction)
                {
                    grid.LoadGroupActions += OnGridLoadGroupActions;
                }
            }

            //this is here to fix the annoying blue glow on the selected row when we refresh it
            ReportRow selectedRow = gridDataSource.FirstOrDefault(row => row.RowId == oldRowId);
            // If the selected row is gone after the refresh, the row above it is tried first and
            // then the row below. If none of the three ids exists, no selection is set.
            if (selectedRow == null) selectedRow = gridDataSource.FirstOrDefault(row => row.RowId == oldUpRowId);
            if (selectedRow == null) selectedRow = gridDataSource.FirstOrDefault(row => row.RowId == oldDownRowId);
            if (selectedRow != null)
            {
                SetGridSelectedRowId(grid, selectedRow.RowId);
            }

            // With Charts allowed, chart tabs are rebuilt again, because RenderReport also calls
            // InitializeChartViews before the grid renders.
            if (renderCharts)
            {
                InitializeChartViews();
            }

            if (renderMatrix)
            {
                // The matrix is marked as not loaded so it reloads its data.
                matrixOutputHost.IsDataLoaded = false;
            }
        }

        /// <summary>
        /// Collects the RowId of every selected row and builds the flow group actions for those
        /// rows. A null action list is treated as empty, and an empty menu gets a single "No
        /// Actions" entry. The items go under one parent, which the grid displays.
        /// </summary>
        void HandleFlowGroupAtion(ReportGridView grid)
        {
            var selectedRowIds = grid.SelectedItems.OfType<ReportRowItem>()
                .Select(rowItem => rowItem.ToReportRow().RowId).ToArray();
            var actions = ContextMenuItemsBuilder.BuildFlowGroupAction(
                reportContextInfo.ReportViewContext.FlowGroupActions, 
                ReportContextId, selectedRowIds);

            var parentActionItem = new ContextMenuItem();
            foreach (var action in actions ?? new ContextMenuItem[] { })
                parentActionItem.Items.Add(action);
            
            if (parentActionItem.Items.Count == 0)
                parentActionItem.Items.Add(new ContextMenuItem("No Actions"));

            grid.DisplayActionItems(parentActionItem);
        }

        /// <summary>
        /// Attached to LoadGroupActions only for reports whose group action behavior is OpenFlow,
        /// and it always acts on the main grid field.
        /// </summary>
        private void OnGridLoadGroupActions()
        {
            HandleFlowGroupAtion(grid);
        }
        
        void UpdateTabsVisibility()
        {
            // The chart count includes every entry in Charts plus any user charts.
            var chCount = reportContextInfo.Charts.Length;
            if (ArrayUtilities.IsNotEmpty(reportContextInfo.UserCharts)) chCount += reportContextInfo.UserCharts.Length;

            // A view is a candidate when the report's default views are forced or its bit is set
            // in ReportViews.
            bool showGridView = showAllReportDefinedViews || 0 != (int)(ReportViews & Views.Data);
            bool showMatrixView = showAllReportDefinedViews || 0 != (int)(ReportViews & Views.Matrix);
            bool showChartsView = showAllReportDefinedViews || 0 != (int)(ReportViews & Views.Charts);
            bool showBlurbView = showAllReportDefinedViews || 0 != (int)(ReportViews & Views.Blurb);
            bool showTextView = showAllReportDefinedViews || 0 != (int)(ReportViews & Views.Text);
            bool showTilesView = showAllReportDefinedViews || 0 != (int)(ReportViews & Views.Tiles);
            bool showCalendarView = showAllReportDefinedViews || 0 != (int)(ReportViews & Views.Calendar);
            bool showCellsView = showAllReportDefinedViews || 0 != (int)(ReportViews & Views.Cells);

            // The grid is shown whenever it is the current view, even if ReportViews excludes it.
            // The other views also need content in the context, or must be the current view.
            // Charts need at least one chart.
            showGridView |= (Views.Data == currentView);
            showMatrixView = showMatrixView && (reportContextInfo.ReportViewContext.HasMatrix || Views.Matrix == currentView);
            showChartsView = showChartsView && 0 < chCount;
            showBlurbView = showBlurbView && (reportContextInfo.ReportViewContext.HasBlurbSummary || Views.Blurb == currentView);
            showTextView = showTextView && (reportContextInfo.ReportViewContext.HasTextSummary || Views.Text == currentView);
            showTilesView = showTilesView && (reportContextInfo.ReportViewContext.HasTiles || Views.Tiles == currentView);
            showCalendarView = showCalendarView && (reportContextInfo.ReportViewContext.HasCalendar || Views.Calendar == currentView);
            // When ignoreContextForCellsVisibility is set, the Cells tab skips the cells-template
            // check and depends only on the flags above.
            if (!ignoreContextForCellsVisibility) showCellsView = showCellsView && (reportContextInfo.ReportViewContext.ShowCellsTemplate || Views.Cells == currentView);

            // Each non-chart view counts as one tab, and every chart adds one more. Example: grid
            // plus two charts gives 3. The chart count is added even when the Charts view is not
            // allowed.
            int visibleViewsCount = 0;
            if (showGridView) visibleViewsCount++;
            if (showMatrixView) visibleViewsCount++;
            if (showBlurbView) visibleViewsCount++;
            if (showTextView) visibleViewsCount++;
            if (showTilesView) visibleViewsCount++;
            if (showCalendarView) visibleViewsCount++;
            if (showCellsView) visibleViewsCount++;

            visibleViewsCount += chCount;

            // The same decisions, stored as flags, tell the viewer context which views can be
            // switched to.
            Views views = Views.None;
            if (showGridView) views |= Views.Data;
            if (showMatrixView) views |= Views.Matrix;
            if (showBlurbView) views |= Views.Blurb;
            if (showTextView) views |= Views.Text;
            if (showChartsView) views |= Views.Charts;
            if (showTilesView) views |= Views.Tiles;
            if (showCalendarView) views |= Views.Calendar;
            if (showCellsView) views |= Views.Cells;
            reportViewerContext.AvailableViews = views;

            // The tab control is collapsed only when the count is zero.
            tabReport.Visibility = visibleViewsCount > 0 ? Visibility.Visible : Visibility.Collapsed;
            // Switch buttons appear only when the view switch mode is Button and there is more than
            // one tab, counting every chart tab on its own.
            reportViewerContext.ShowViewsSwitchControls = 
                ViewSwitchMode == ReportViewer.ViewSwitchMode.Button && visibleViewsCount > 1;

            OnPropertyChanged("ChartsCount");

            // With no current view, the first visible tab is selected in this order: grid, matrix,
            // blurb, text, first chart, tiles, calendar, cells. For any other view, its tab is
            // selected only if it is visible; otherwise the selection is left unchanged.
            if (currentView == Views.None)
            {
                if (showGridView)
                    tabReport.SelectedItem = tiGrid;
                else if (showMatrixView)
                    tabReport.SelectedItem = tiMatrix;
                else if (showBlurbView)
                    tabReport.SelectedItem = tiBlurbView;
                else if (showTextView)
                    tabReport.SelectedItem = tiTextView;
                else if (showChartsView)
                    tabReport.SelectedItem = tabReport.Items.FirstOrDefault(ChartTabPredicate);
                else if (showTilesView)
                    tabReport.SelectedItem = tiStackedView;
                else if (showCalendarView)
                    tabReport.SelectedItem = tiCalendarView;
                else if (showCellsView)
                    tabReport.SelectedItem = tiCellsView;
            }
            else if (currentView == Views.Data)
            {
                if (showGridView)
                    tabReport.SelectedItem = tiGrid;
            }
            else if (currentView == Views.Matrix)
            {
                if (showMatrixView)
                    tabReport.SelectedItem = tiMatrix;
            }
            else if (currentView == Views.Blurb)
            {
                if (showBlurbView)
                    tabReport.SelectedItem = tiBlurbView;
            }
            else if (currentView == Views.Text)
            {
                if (showTextView)
                    tabReport.SelectedItem = tiTextView;
            }
            else if (currentView == Views.Charts)
            {
                if (showChartsView)
                    tabReport.SelectedItem = tabReport.Items.FirstOrDefault(ChartTabPredicate);
            }
            else if (currentView == Views.Tiles)
            {
                if (showTilesView)
                    tabReport.SelectedItem = tiStackedView;
            }
            else if (currentView == Views.Calendar)
            {
                if (showCalendarView)
                    tabReport.SelectedItem = tiCalendarView;
            }
            else if (currentView == Views.Cells)
            {
                if (showCellsView)
                    tabReport.SelectedItem = tiCellsView;
            }

            // A row-based view with no selected tab counts as empty, and so does any case where
            // charts are not shown.
            bool isEmptyView = false;
            if (null == tabReport.SelectedItem && (currentView == Views.Data || currentView == Views.Blurb || currentView == Views.Text || currentView == Views.Cells))
            {
                isEmptyView = true;
            }
            else if (!showChartsView) isEmptyView = true;

            if (isEmptyView)
            {
                lblEmptyView.Text = string.Format("Selected report has no view available");
                // The message is visible only when no tab ended up selected; otherwise it is
                // collapsed.
                lblEmptyView.Visibility = tabReport.SelectedItem == null ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        void InitializeChartViews()
        {
            // The tab WPF selects in place of a removed chart tab is not the user's pick.
            rebuildingTabs = true;
            tabReport.Items.RemoveAll(ChartTabPredicate);
            rebuildingTabs = false;
            // Tabs are created here only for charts that are not user-defined.
            if (!ArrayUtilities.IsEmpty(reportContextInfo.Charts))
            {
                foreach (var chart in reportContextInfo.Charts.Where(item => !item.IsUserDefined))
                {
                    // A chart without a title is headed "{ChartType} chart".
                    var tab = new TabItem()
                    {
                        Header = chart.Title ?? string.Format("{0} chart", chart.ChartType)
                    };

                    var host = new ChartHost() { ChartType = chart.ChartType };
                    tab.Content = host;
                    host.ChartInfo = chart;
                    // Charts that use totals are set up from the row count. All others are set up
                    // from the aggregation source built in RenderReport.
                    if (chart.UseTotals)
                    {
                        host.Setup(reportContextInfo.RowCount);
                    }
                    else
                    {
                        host.Setup(chartSource);
                    }

                    // Browsing a chart's data goes through BrowseAggregationIntersection. The
                    // chart is drawn before its tab is added.
                    host.BrowseDataAction = BrowseAggregationIntersection;
                    host.DrawChart();

                    tabReport.Items.Add(tab);
                }
            }
            //user defined charts
            if (!reportContextInfo.IsSourceSetInContext)
            {
                // User-defined chart tabs are added only when the source is not set in the
                // context.
                UpdateAdHocChartTabs();
            }
        }
        #endregion
    }
}
