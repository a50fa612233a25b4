/*
 * Drives the report designer's layout surface: the preview grid, chart tabs, matrix, cell-based
 * layout and rich-text summary editors, plus the strip of data sources and filters, with user
 * edits passed on to ReportingService. Assigning ReportContext binds the view tabs and starts a
 * first preview. RefreshPreview fetches data on the reporting thread pool; on the UI thread,
 * GetPreviewData stores it in the context and RefreshDataSource rebuilds every view from it.
 * Column, sorting, grouping and chart changes call the service off the UI thread, then report back
 * through RefreshPreviewCompleted, which reopens the preview gate and shows or hides the error
 * bar. The shared DesignReportContext is what all views read, and the summary editors write their
 * text straight back into it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Report;
using DecisionsFramework.Design.Report.Matrix;
using DecisionsFramework.Design.Report.Service.Comunication;
using NorbeTix.UI;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.Charting;
using NorbeTix.UI.Controls.DataGrid;
using NorbeTix.UI.Controls.Matrix;
using NorbeTix.UI.Controls.MiniWizard;
using NorbeTix.UI.Controls.RichText;
using NorbeTix.UI.Core;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Providers;
using static NorbeTix.UI.SilverServices;
using DecisionsFramework.SL;
using DecisionsFramework.Design.Report.SubcalcFields;
using DecisionsFramework.Utilities;
using DecisionsFramework.Utilities.Data;
using Welnotec.Designers.Reports.Components;
using Welnotec.Designers.Reports.QuickAdd;
using Welnotec.Designers.Reports.ToolBox;
using Welnotec.Core.Helpers;

namespace Welnotec.Designers.Reports.Controls
{
    public partial class ReportLayout 
    {
        /// <summary>
        /// Header texts naming the data grid and matrix views.
        /// </summary>
        public const string DataTabHeader = "Data";
        public const string MatrixTabHeader = "Matrix";

        /// <summary>
        /// Header texts for the summary-style views: row summary, rich text, text list, the
        /// cell-based layout, calendar and tiles.
        /// </summary>
        public const string RowSummaryTabHeader = "Row Summary";
        public const string BlurbSummaryTabHeader = "Rich Text";
        public const string TextSummaryTabHeader = "Text List";
        public const string CellSummaryTabHeader = "Layout Based View";
        public const string CalendarSummaryTabHeader = "Calendar";
        public const string TileTabHeader = "Tiles";

        // The views resource of the XAML (Silverlight names a field after a resource's x:Name, WPF doesn't).
        private ReportDesignerViews designerViews
        {
            get { return (ReportDesignerViews)Resources["designerViews"]; }
        }

        /// <summary>
        /// Wires every grid, editor, filter-strip and toolbar event exactly once. The report itself
        /// arrives later through ReportContext, so several handlers check for a null context before
        /// acting.
        /// </summary>
        public ReportLayout()
        {
            InitializeComponent();
            // Gives the views resource the tabbedViews control; the views list itself is bound
            // later, in the ReportContext setter.
            designerViews.SetViewsList(tabbedViews);
            // WPF selects the first tab only once its containers are built; the preview reads it before that.
            tabDesignerTabs.SelectedIndex = 0;
            // Grid gestures arrive as Should* requests that carry the sending grid. Each handler
            // ignores grids other than reportGrid and passes the column's context id on to the
            // matching operation.
            reportGrid.ShouldDeleteColumn      += ShouldDeleteColumn;
            reportGrid.ShouldEditColumn        += ShouldEditColumn;
            reportGrid.ShouldGroupColumns      += ShouldGroupColumns;
            reportGrid.ShouldRenameColumn      += ShouldRenameColumn;
            reportGrid.ShouldSelectColumn      += ShouldSelectColumn;
            reportGrid.ShouldSortColumn        += ShouldSortColumn;
            reportGrid.ShouldSetPrimarySorting += ShouldSetPrimarySorting;
            reportGrid.ColumnsOrderChanged     += OnColumnsOrderChanged;
            reportGrid.ColumnResized           += OnColumnResized;
            reportGrid.AllowMultipleSelection = false;

            // Each summary editor writes its text back into the matching DesignReportContext
            // property through the four On*SummaryChanged handlers.
            previewSummaryEditor.RichTextChanged += OnPreviewSummaryChanged;
            textSummaryEditor   .RichTextChanged += OnTextSummaryChanged;
            blurbSummaryEditor  .RichTextChanged += OnBlurbSummaryChanged;
            calendarSummaryEditor .RichTextChanged += OnCalendarSummaryChanged;

            // Registered with handledEventsToo set to true, so clicks reach these handlers even
            // after a child item inside the strip has marked them handled. The down/up pair lets
            // the up handler select a component only when press and release hit the same element.
            dataSourceFilter.AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(OnDataSourcesMouseButtonDown), true);
            dataSourceFilter.AddHandler(MouseLeftButtonUpEvent,   new MouseButtonEventHandler(OnDataSourcesMouseButtonUp), true);
            dataSourceFilter.AddHandler(MouseRightButtonDownEvent, new MouseButtonEventHandler(OnDataSourcesRightMouseButtonDown), true);
            // The right-button-down handler marks its event handled and records where the press
            // happened. The up handler then opens the context menu only if the pointer did not
            // move.
            dataSourceFilter.MouseRightButtonUp   += OnDataSourcesRightMouseButtonUp;
            
            // Default row cap of 50 for previews, which applies only while cbLimitResults is
            // checked (see LimitRows). It is set before the ValueChanged subscription, so this
            // initial value does not request a preview.
            limitCount.Value = 50;
            limitCount.ValueChanged += limitCountValueChanged;
            // Checking auto-preview fetches a preview at once. Unchecking does nothing, and later
            // UpdatePreview calls refresh only while the box stays checked.
            cbAutoPreview.Checked += bnRefreshPreview_Click;
            // Both states go to one handler, which enables the count box to match and asks for a
            // new preview.
            cbLimitResults.Checked += cbLimitResults_Checked;
            cbLimitResults.Unchecked += cbLimitResults_Checked;
            // Lets the summary editors get their data loader lazily, when their tab is first shown
            // after a preview (see shouldRefreshSummaries).
            tabDesignerTabs.SelectionChanged += OnDesignerTabSelectionChanged;
            showExceptionButton.Click += OnShowExceptionButtonClick;
            btnHidePreviewErrorHost.Click += OnButtonHidePreviewErrorHostClick;
        }

        /// <summary>
        /// Null when the DataContext is of another type.
        /// </summary>
        private DesignerInformation DesignerInformation => DataContext as DesignerInformation;

        /// <summary>
        /// The report being designed. Every preview, column, chart and summary operation reads its
        /// ids and data from here.
        /// </summary>
        private DesignReportContext context;
        /// <summary>
        /// Built from the last preview's aggregation data in RefreshDataSource. Charts that do not
        /// use totals draw from it, including charts redrawn by UpdateChart.
        /// </summary>
        private ChartSource chartSource;
        /// <summary>
        /// Set when a preview arrives while no summary tab is selected; the next switch to a
        /// summary tab then creates the data loaders.
        /// </summary>
        private bool shouldRefreshSummaries;
        /// <summary>
        /// Set when a removed inline column or data source may have left summaries referring to
        /// missing fields. GetPreviewData then strips those fields before rebuilding the views.
        /// </summary>
        private bool shouldUpdateSummaryData;
        /// <summary>
        /// Stops RefreshPreview from starting overlapping fetches. RefreshPreviewCompleted clears
        /// it, and that method also runs after column, grouping and sorting calls, so any
        /// completion reopens the gate.
        /// </summary>
        private bool isUpdatingPreview;

        /// <summary>
        /// Assigning a context rebuilds the views list and starts a full preview (previewOnly
        /// false). That preview also reloads the filter strip and selects the grid tab.
        /// </summary>
        internal DesignReportContext ReportContext
        {
            get { return context; }
            set
            {
                context = value;
                // Views are rebuilt from the new context before the tabs list is bound to them.
                designerViews.InitializeViews( context );
                designerViews.RemoveChartViewHandler = RemoveChart;
                designerViews.AddChartViewHandler = AddNewChart;
                // Each handler is removed before being added, so assigning a context repeatedly
                // never stacks duplicate subscriptions. tabbedViews is rebound while detached, so
                // the ItemsSource change does not reach SelectView.
                tabbedViews.SelectionChanged -= OnTabbedViewsSelectionChanged;
                tabbedViews.ItemsSource = designerViews.Views;
                tabbedViews.SelectionChanged += OnTabbedViewsSelectionChanged;
                tabDesignerTabs.SelectionChanged -= OnViewsControllerSelectionChanged;
                tabDesignerTabs.SelectionChanged += OnViewsControllerSelectionChanged;
                // Same unsubscribe-then-subscribe pattern for the add-view link, keeping one
                // handler on it.
                lnkAddView.Click -= designerViews.OnAddViewButtonClick;
                lnkAddView.Click += designerViews.OnAddViewButtonClick;
                // Filters load immediately; the full preview started next reloads them again once
                // its data arrives.
                UpdateFilters();
                RefreshPreview( false );
            }
        }

        /// <summary>
        /// Keeps the views list and the designer tabs in step: picking an entry in tabbedViews asks
        /// designerViews to show that view. A null selection, as while ItemsSource is swapped, is
        /// ignored.
        /// </summary>
        private void OnTabbedViewsSelectionChanged( object sender, SelectionChangedEventArgs e )
        {
            if ( tabbedViews.SelectedItem != null )
                designerViews.SelectView( (ReportDesignerViewInfo)tabbedViews.SelectedItem );
        }

        /// <summary>
        /// The reverse direction: when the designer tab changes, the view whose TabItem equals the
        /// newly selected tab is selected in tabbedViews. Hidden tabs are skipped, so they never
        /// drive the list.
        /// </summary>
        private void OnViewsControllerSelectionChanged( object sender, SelectionChangedEventArgs e )
        {
            var item = tabDesignerTabs.SelectedItem as TabItem;

            if ( item != null && item.Visibility == Visibility.Visible )
            {
                foreach ( ReportDesignerViewInfo view in designerViews.Views )
                {
                    if ( item.Equals( view.TabItem ) )
                    {
                        tabbedViews.SelectedItem = view;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds every view from context.Preview: grid columns and aggregations, chart tabs, the
        /// view list, summary editor texts, the matrix and the cell layout. With previewOnly false
        /// it also reloads the filter strip and ends on the grid tab.
        /// </summary>
        private void RefreshDataSource( bool previewOnly )
        {
            // if this is to be called directly (you need to kernow what you're doing), tell whoever you're calling
            // to ensure it is ran in a safe Thread.

            if ( !SilverDispatcher.IsOnUIThread )
            {
                // Re-enters itself on the UI thread, because every step below touches controls.
                SilverDispatcher.Send( RefreshDataSource, previewOnly );
            }
            else
            {
                // The grid is filled from the preview cast to ViewReportResultData, then given the
                // aggregation rows it shows as totals.
                reportGrid.InitializeGrid( ( ViewReportResultData ) context.Preview );
                reportGrid.Aggregations = context.Preview.ReportAggregationData;

                // A new chart source per preview, so charts without totals draw from the current
                // aggregation data.
                chartSource = new ChartSource( context.Preview?.ReportAggregationData );

                // Chart tabs are rebuilt before UpdateViews runs over tabDesignerTabs, so the
                // views list sees the current set of chart tabs.
                RefreshCharts();
                

                designerViews.UpdateViews( this.tabDesignerTabs );
                // Reselects the view entry whose Label equals the header text of the selected
                // designer tab. If none matches, FirstOrDefault yields null and the list ends with
                // no selection.
                if ( designerViews.Views.Count > 0 )
                    tabbedViews.SelectedItem = designerViews.Views.Where( item => item.Label == ( ( TabItem ) this.tabDesignerTabs.SelectedItem ).Header as string ).FirstOrDefault();

                if (!previewOnly) UpdateFilters();

                // The editors receive the stored summary texts; the property setters turn null
                // summaries into empty text.
                this.PreviewMergeData = context.Summary;
                this.PreviewMergeTextData = context.TextSummary;
                this.PreviewMergeBlurbData = context.BlurbSummary;
                this.PreviewCalendarData = context.CalendarSummary;

                // Data loaders are created now only if a summary tab is on screen. Otherwise the
                // work waits for OnDesignerTabSelectionChanged.
                if ( this.tabDesignerTabs.SelectedItem == this.tabSummary ||
                     this.tabDesignerTabs.SelectedItem == this.tabBlurbSummary ||
                     this.tabDesignerTabs.SelectedItem == this.tabTextSummary ||
                        this.tabDesignerTabs.SelectedItem == tabCalendarSummary )
                {
                    RefreshSummariesTab();
                }
                else
                {
                    shouldRefreshSummaries = true;
                }

                // Stays empty when there is no preview; in that case the matrix and the cell
                // layout are left as they were.
                var availableFields = new ReportFieldInfo[0];
                if ( context.Preview != null )
                {
                    // Fields offered to the matrix are the report's available fields followed by
                    // the preview's inline fields, with either null array treated as empty.
                    availableFields = ( context.AvailableFields ?? new ReportFieldInfo[0] )
                        .Concat( context.Preview.InlineFields ?? new ReportFieldInfo[0] )
                        .ToArray();

                    // Callbacks are detached during SetupMatrix, so loading the definition does
                    // not start a matrix recompute. RefreshMatrixHandler is restored afterwards
                    // and one recompute is run explicitly.
                    matrix.MatrixDefinitionsChangedCallback = null;
                    matrix.RefreshMatrixHandler = null;
                    matrix.SetupMatrix( ReportContext.ReportContextID,
                        availableFields,
                        context.Preview.MatrixDefinition );
                    matrix.RefreshMatrixHandler = UpdateMatrixPreview;

                    UpdateMatrixPreview();

                    // The cell template is set up only while none exists, so normally on the first
                    // preview; later previews only recompute its output.
                    if ( this.cellTemplateConfig.TableTemplate == null )
                    {
                        this.cellTemplateConfig.SetupCellTemplate( context, this.context.Preview.CellTemplate );
                    }

                    UpdateCellSummaryPreview();
                }

                // A full refresh ends on the grid tab.
                if(!previewOnly)
                    tabGrid.IsSelected = true; // so the users see the results immediatly
            }
            

        }

        /// <summary>
        /// Gives all four summary editors one shared merge-data loader built over the current
        /// context, so merge fields resolve against the latest preview. It then clears the
        /// pending-refresh flag.
        /// </summary>
        private void RefreshSummariesTab()
        {
            var loader = new ReportFieldsCalcMergeDataLoader( this.context );
            this.previewSummaryEditor.DataLoader = loader;
            this.textSummaryEditor.DataLoader = loader;
            this.blurbSummaryEditor.DataLoader = loader;
            this.calendarSummaryEditor.DataLoader = loader;

            this.shouldRefreshSummaries = false;
        }

        /// <summary>
        /// Asks the service for matrix output on the reporting thread pool, honouring the row
        /// limit, then on the UI thread shows the output and the over-limit notice. An error text
        /// inside the output is turned into an exception, so it reaches the error bar through
        /// RefreshPreviewCompleted just like a thrown one.
        /// </summary>
        internal void UpdateMatrixPreview()
        {
            if ( ReportContext == null )
                return;

            // Null means no limit. For example, with the box checked and limitCount at 50,
            // limitRows is 50.
            int? limitRows = this.LimitRows ? (int?) this.limitCount.Value : null;

            // Written by the worker delegate and read in the completion delegate, which the pool
            // calls after the work finishes.
            Output output = null;
            LocalServicesHelper.ReportingThreadPool.RunAsync(
                ()=>
                {
                    output = ReportingService.ComputeMatrix( SilverServices.Context,
                        this.ReportContext.ReportContextID, limitRows );
                }, 
                args =>
                {
                    SilverDispatcher.Send( () =>
                    {
                        if ( args.Error == null)
                        {
                            if ( output != null && !string.IsNullOrWhiteSpace( output.Error ) )
                            {
                                // Replacing args leaves the previous matrix data on screen and
                                // reports the error instead.
                                args = new RunWorkerCompletedEventArgs( null, new Exception( output.Error ), false );
                            }
                            else
                            {
                                this.matrixView.SetValue( MatrixView.DataProperty, output );
                                // The notice shows only when the service says the data exceeded
                                // the limit; a null output hides it.
                                if (output != null)
                                    this.dataExceedInfoPanel.Visibility = output.DataLimitExceed ? Visibility.Visible : Visibility.Collapsed;
                                else
                                    this.dataExceedInfoPanel.Visibility = Visibility.Collapsed;

                            }

                        }

                        // Runs on success and failure alike, which clears isUpdatingPreview and
                        // updates the error bar.
                        this.RefreshPreviewCompleted( args );
                    } );
                } );

        }

        /// <summary>
        /// Same pattern as UpdateMatrixPreview, for the cell-based layout. Cells are computed off
        /// the UI thread and shown only when no error was raised; on failure the previous cells
        /// stay.
        /// </summary>
        internal void UpdateCellSummaryPreview()
        {
            if ( ReportContext == null )
                return;

            int? limitRows = this.LimitRows ? ( int? ) this.limitCount.Value : null;

            ReportCells cellsSummary = null;
            LocalServicesHelper.ReportingThreadPool.RunAsync(
                () =>
                {
                    cellsSummary = ReportingService.ComputeCellTemplateOutput(
                        SilverServices.Context,
                        this.ReportContext.ReportContextID, limitRows );
                },
                args =>
                {
                    SilverDispatcher.Send( () =>
                    {
                        if ( args.Error == null )
                            this.cellsSummary.PreviewSource = cellsSummary;

                        this.RefreshPreviewCompleted( args );
                    } );
                } );
        }

        /// <summary>
        /// Drops every chart tab and creates one per chart in the preview, each inserted before the
        /// last tab so that tab stays at the end. The previously selected chart is remembered by
        /// its remote context id and selected again afterwards.
        /// </summary>
        private void RefreshCharts()
        {
            // Captured before the tabs are removed, because removing the selected tab changes the
            // selection.
            var selectedTabChartContextId = this.tabDesignerTabs.SelectedItem is DesignerChartTabItem
                ? ( this.tabDesignerTabs.SelectedItem as DesignerChartTabItem ).RemoteContextID
                : null;

            // No preview means no charts, so every chart tab is removed.
            var charts = context.Preview?.Charts ?? new ChartInfo[0];

            List<ChartInfo> chartList = new List<ChartInfo>( charts );
            // ToArray copies the matches first, because removing from Items while enumerating it
            // directly would fail.
            foreach ( TabItem item in this.tabDesignerTabs.Items.OfType<DesignerChartTabItem>().ToArray() )
            {
                this.tabDesignerTabs.Items.Remove( item );
            }

            foreach ( ChartInfo ck in chartList )
            {
                // The header falls back to the chart type when there is no title; a chart of type
                // X without a title gets the header "X chart".
                var tab = new DesignerChartTabItem
                {
                    RemoteContextID = ck.ObjectContextID,
                    Header = ck.Title ?? string.Format( "{0} chart", ck.ChartType )
                };
                this.tabDesignerTabs.Items.Insert( this.tabDesignerTabs.Items.Count - 1, tab );

                tab.Chart.ChartInfo = ck;

                // Charts that use totals are set up with a row count: the row limit while limiting
                // is on, otherwise the preview's total rows. Other charts draw from chartSource.
                if (ck.UseTotals)
                {
                    if (this.LimitRows)
                        tab.Chart.Setup((int)limitCount.Value);
                    else 
                        tab.Chart.Setup(context.Preview.TotalRows);
                }
                else
                {
                    tab.Chart.Setup( this.chartSource );
                }
                tab.Chart.DrawChart(); // fed charts are drawn, as the viewer's are
                // Each rebuilt tab gets its own remove-chart subscription.
                tab.RemoveChartClick += this.OnRemoveChartClick;
            }
            
            if ( !string.IsNullOrEmpty( selectedTabChartContextId ) )
                SelectChartTabItem( selectedTabChartContextId );
        }

        /// <summary>
        /// Selects the chart tab with the given remote context id. If no such tab exists, for
        /// example after the chart was deleted, it falls back to the first tab. Re-dispatches to
        /// the UI thread when needed.
        /// </summary>
        private void SelectChartTabItem( string chartContextId )
        {
            // If we are not on the Dispatcher re-run this method on the Dispatcher via Send.
            if ( !SilverDispatcher.IsOnUIThread )
            {
                SilverDispatcher.Send( SelectChartTabItem, chartContextId );
            }
            else
            {
                if ( string.IsNullOrEmpty( chartContextId ) )
                    return;

                // Chart tabs are matched by remote context id, not by header, so renamed charts
                // are still found.
                object chartTab = this.tabDesignerTabs.Items.FirstOrDefault( i => i is DesignerChartTabItem && ( i as DesignerChartTabItem ).RemoteContextID == chartContextId );
                
                // If the chart tab is not found, select the first report tab so the selection
                // does not end up empty.
                
                if ( chartTab != null )
                {
                    ( chartTab as DesignerChartTabItem ).IsSelected = true;
                }
                else
                {
                    this.tabDesignerTabs.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Rebuilds the data source and filter strip from context.Filters. Both lists are cleared
        /// first, then each element goes to sources or filters by its IsDataSource flag. With no
        /// context or no filters, the strip simply ends up empty.
        /// </summary>
        internal void UpdateFilters()
        {
            dataSourceFilter.SelectedDataSources.Clear();
            dataSourceFilter.SelectedFilters.Clear();

            if ( context == null || context.Filters == null || context.Filters.Length == 0 )
                return;

            // create lisf of filters for UI
            foreach ( ReportElementInfo element in context.Filters )
            {
                // Wrapping gives each element the IsDataSource flag and the ids the strip uses for
                // matching.
                var e = new SilverReportElement( element );
                if ( e.IsDataSource )
                {
                    AddDataSource( e );
                }
                else
                {
                    AddDataFilter( e );
                }
            }
        }

        /// <summary>
        /// Adds one element to its list unless an item with the same name, registration id and
        /// remote context id is already there. This updates a single item without clearing the
        /// strip.
        /// </summary>
        internal void UpdateReportElementInfo( ReportElementInfo elementInfo )
        {
            var element = new SilverReportElement( elementInfo );
            // The new collection is only a placeholder. It is replaced below by one of the strip's
            // live lists, so Add updates what is displayed.
            ObservableCollection<object> elements = new ObservableCollection<object>();

            if ( element.IsDataSource )
            {
                elements = dataSourceFilter.SelectedDataSources;
            }
            else
            {
                elements = dataSourceFilter.SelectedFilters;
            }
            bool elementExists = false;
            foreach ( var e in elements.OfType<SilverReportElement>() )
            {
                // All three values must match for an item to count as already present.
                if ( e.ComponentName == elementInfo.Name && e.ElementRegistrationID == elementInfo.ElementRegistrationID && e.RemoteContextID == elementInfo.FilterContextID )
                {
                    elementExists = true;
                    break;
                }
            }
            if ( !elementExists )
            {
                element.BuildItemContent();
                elements.Add( element );
            }

        }

        /// <summary>
        /// Each Should* handler checks that the event came from this layout's own grid before
        /// acting.
        /// </summary>
        private void ShouldDeleteColumn( ReportDesignerDataGrid grid, string columnContextId )
        {
            if ( reportGrid != grid )
                return;

            DeleteColumn( columnContextId);
        }

        private void ShouldEditColumn(ReportDesignerDataGrid grid, string columnContextId )
        {
            if ( reportGrid != grid )
                return;

            EditColumn( columnContextId );
        }

        private void ShouldGroupColumns( ReportDesignerDataGrid grid, string[] columns )
        {
            if ( reportGrid != grid )
                return;

            GroupColumns( columns );
        }

        private void ShouldSortColumn( ReportDesignerDataGrid grid, string columnContextId, SortOrder sortOrder )
        {
            if ( reportGrid != grid )
                return;

            SetColumnSorting( columnContextId, sortOrder );
        }

        private void ShouldSetPrimarySorting( ReportDesignerDataGrid grid, string columnContextId )
        {
            if ( reportGrid != grid )
                return;

            SetPrimarySorting( columnContextId );
        }

        private void ShouldSelectColumn( ReportDesignerDataGrid grid, string columnContextId )
        {
            if ( reportGrid != grid )
                return;

            SelectColumn( columnContextId );
        }

        private void ShouldRenameColumn( ReportDesignerDataGrid grid, string columnContextId, string newTitle )
        {
            if ( reportGrid != grid )
                return;

            RenameColumn( columnContextId, newTitle );
        }

        /// <summary>
        /// Removes the column through the service on a worker thread. When called on the UI thread
        /// it restarts itself via StartThread, the reverse of the dispatch pattern used elsewhere
        /// here. Service failures are shown through RefreshPreviewCompleted on the UI thread.
        /// </summary>
        private void DeleteColumn( string columnContextId )
        {
            if ( SilverDispatcher.IsOnUIThread )
            {
                SilverDispatcher.StartThread( DeleteColumn, columnContextId );
            }
            else
            {
                try
                {
                    // Looked up before the removal, so the field name can still be checked against
                    // the inline fields.
                    var column = context.Preview.Columns.FirstOrDefault( c => c.ObjectContextID == columnContextId );

                    // Deleting an inline field can leave summaries referring to it, so the next
                    // preview strips missing fields from them.
                    if ( column != null && this.context != null && this.context.Preview != null && this.context.Preview.InlineFields != null &&
                       this.context.Preview.InlineFields.Any( ilf => ilf.FieldName == column.FieldName ) )
                    {
                        // we have deleted a inline field from the report result, we need to refresh all the summaries
                        this.shouldUpdateSummaryData = true;
                    }

                    ReportingService.RemoveColumnByColumnContextId( SilverServices.Context, ReportContext.ReportContextID, columnContextId );
                    ClientEventsHandler.GetNow();
                }
                catch ( Exception e )
                {
                    // Throw the exception in the context of a RefreshPreviewCompleted
                    SilverDispatcher.Send( () => RefreshPreviewCompleted( new RunWorkerCompletedEventArgs( null, e, false ) ) );
                }
            }
        }

        /// <summary>
        /// Opens the designer's column editor for the column with the given context id. Does
        /// nothing when the preview, the column or the ReportDesigner provider is missing.
        /// </summary>
        private void EditColumn( string columnContextId )
        {
            if ( !SilverDispatcher.IsOnUIThread )
            {
                SilverDispatcher.Send( EditColumn, columnContextId );
            }
            else
            {
                if ( context == null || context.Preview == null || context.Preview.Columns == null )
                    return;

                var column = context.Preview.Columns.FirstOrDefault( c => c.ObjectContextID == columnContextId );

                if ( column == null )
                    return;

                var designer = this.GetProvidedStuff<ReportDesigner>();
                if ( designer != null )
                {
                    // The designer receives both the field name and the column's context id.
                    designer.EditReportColumn( column.FieldName, columnContextId );
                }
            }

        }

        void ce_EditComplete( object sender, EventArgs e )
        {
            ClientEventsHandler.GetNow();
        }

        /// <summary>
        /// Sends the new grouping to the service on the reporting thread pool. The completion
        /// delegate reports any error through RefreshPreviewCompleted on the UI thread.
        /// </summary>
        private void GroupColumns( string[] cols )
        {
            LocalServicesHelper.ReportingThreadPool.RunAsync( () =>
            {
                ReportingService.UpdateGroupedColumns( SilverServices.Context, ReportContext.ReportContextID, cols );
                ClientEventsHandler.GetNow();
            }, args =>
            {
                SilverDispatcher.Send( () => RefreshPreviewCompleted( args ) );
            } );
        }

        /// <summary>
        /// Same flow as GroupColumns, for one column's sort order.
        /// </summary>
        private void SetColumnSorting( string columnContextId, SortOrder sortOrder )
        {
            LocalServicesHelper.ReportingThreadPool.RunAsync( () =>
            {
                ReportingService.SetColumnSorting( SilverServices.Context, ReportContext.ReportContextID, columnContextId, sortOrder );
                ClientEventsHandler.GetNow();
            }, args =>
            {
                SilverDispatcher.Send( () => RefreshPreviewCompleted( args ) );
            } );
        }

        /// <summary>
        /// Same flow, making the given column the primary sort.
        /// </summary>
        private void SetPrimarySorting( string columnContextId )
        {
            LocalServicesHelper.ReportingThreadPool.RunAsync( () =>
            {
                ReportingService.SetPrimarySorting( SilverServices.Context, ReportContext.ReportContextID, columnContextId );
                ClientEventsHandler.GetNow();
            }, args =>
            {
                SilverDispatcher.Send( () => RefreshPreviewCompleted( args ) );
            } );
        }

        /// <summary>
        /// Turns a grid column selection into a selected report component, so selection listeners
        /// receive it via OnComponentSelected.
        /// </summary>
        private void SelectColumn( string columnContextId )
        {
            if ( !SilverDispatcher.IsOnUIThread )
            {
                SilverDispatcher.Send( SelectColumn, columnContextId );
            }
            else
            {
                if ( context == null || context.Preview == null || context.Preview.Columns == null )
                    return;

                var column = context.Preview.Columns.FirstOrDefault( c => c.ObjectContextID == columnContextId );

                if ( column != null )
                {
                    // A fresh SilverReportColumn is created per click, so it never equals
                    // currentComponent and the stored selection always changes.
                    OnComponentSelected( new SilverReportColumn( column.FieldName, column.ObjectContextID ) );
                }
            }
        }

        /// <summary>
        /// Context and preview are checked on the calling thread. The column lookup runs in the
        /// worker, so it reads whatever Preview holds when the job starts.
        /// </summary>
        private void RenameColumn( string columnContextId, string newTitle )
        {
            if ( this.context == null || this.context.Preview == null || this.context.Preview.Columns == null )
                return;

            LocalServicesHelper.ReportingThreadPool.RunAsync( () =>
            {
                // An unknown context id sends nothing to the service, yet the completion still
                // runs.
                var column = this.context.Preview.Columns.FirstOrDefault( c => c.ObjectContextID == columnContextId );
                
                if ( column != null )
                {
                    ReportingService.UpdateColumnTitle( SilverServices.Context, this.context.ReportContextID, column.ObjectContextID, newTitle );
                    ClientEventsHandler.GetNow();
                }
            }, args =>
            {
                SilverDispatcher.Send( () => this.RefreshPreviewCompleted( args ) );
            } );
        }

        private void OnColumnResized( ReportDesignerDataGrid grid, string columnId, double newWidth )
        {
            ColumnResized( columnId, newWidth );
        }

        /// <summary>
        /// Columns are matched by Id here, not by ObjectContextID. The service is called only when
        /// the width really changed, so a resize that ends at the old width costs no round trip.
        /// </summary>
        private void ColumnResized( string columnId, double newWidth )
        {
            if ( this.context == null || this.context.Preview == null || this.context.Preview.Columns == null )
                return;

            LocalServicesHelper.ReportingThreadPool.RunAsync( () =>
            {
                var column = this.context.Preview.Columns.FirstOrDefault( c => c.Id == columnId );
                
                if ( column != null && column.Width != newWidth)
                {
                    ReportingService.UpdateColumnWidth( SilverServices.Context, this.context.ReportContextID, column.Id, newWidth );
                    ClientEventsHandler.GetNow();
                }
            }, args =>
            {
                SilverDispatcher.Send( () => this.RefreshPreviewCompleted( args ) );
            } );
        }

        private void OnColumnsOrderChanged( ReportDesignerDataGrid grid, string[] fieldNames )
        {
            ColumnsOrderChanged( fieldNames );
        }

        /// <summary>
        /// Maps the grid's new field order to column context ids and drops names that have no
        /// matching column. For example, fields A, X, B where X has no column send only the ids of
        /// A and B. Nothing is sent when no name matches.
        /// </summary>
        private void ColumnsOrderChanged( string[] fieldNames )
        {
            if ( this.context == null || this.context.Preview == null || this.context.Preview.Columns == null || fieldNames == null )
                return;

            LocalServicesHelper.ReportingThreadPool.RunAsync( () =>
            {
                string[] columnsIds = fieldNames
                    .Select( fieldName =>
                    {
                        var column = this.context.Preview.Columns.FirstOrDefault( c => c.FieldName == fieldName );
                        return column == null ? string.Empty : column.ObjectContextID;
                    } )
                    .Where( s => !string.IsNullOrWhiteSpace( s ) )
                    .ToArray();
                
                // An empty result skips the service call; the completion still reports to the
                // error bar.
                if (columnsIds != null && columnsIds.Length > 0)
                {

                    ReportingService.UpdateColumnsVisisbleOrder( SilverServices.Context, this.context.ReportContextID, columnsIds );
                    ClientEventsHandler.GetNow();
                }

            }, args =>
            {
                SilverDispatcher.Send( () => this.RefreshPreviewCompleted( args ) );
            } );
        }

        /// <summary>
        /// Adds a data source unless one with the same non-null registration id is already listed.
        /// A source without a registration id matches nothing, so it is always added.
        /// </summary>
        public void AddDataSource( SilverReportElement dataSource )
        {
            var existing = dataSourceFilter.SelectedDataSources.OfType<SilverReportElement>()
                .FirstOrDefault( item => item.ElementRegistrationID != null && dataSource.ElementRegistrationID != null && item.ElementRegistrationID == dataSource.ElementRegistrationID );

            if ( existing == null )
            {
                dataSource.BuildItemContent();
                dataSourceFilter.SelectedDataSources.Add( dataSource );
            }
        }

        /// <summary>
        /// Filters are added without a duplicate check.
        /// </summary>
        public void AddDataFilter( SilverReportElement dataFilter )
        {
            dataFilter.BuildItemContent();
            dataSourceFilter.SelectedFilters.Add( dataFilter );
        }

        /// <summary>
        /// Removes from the text, rich-text and row summaries every merge field that a loader built
        /// over the current context cannot resolve, such as a field of a deleted data source. It
        /// then clears shouldUpdateSummaryData.
        /// </summary>
        private void UpdateReportSummaryData()
        {
            ReportFieldsCalcMergeDataLoader dataLoader = new ReportFieldsCalcMergeDataLoader( this.context );

            string[] textSummaryColumns = MergeDataUtility.GetDataFields( this.context.TextSummary, true );
            if ( textSummaryColumns != null && textSummaryColumns.Length > 0)
            {
                foreach ( string textSummaryColumn in textSummaryColumns.Where( tsc => !dataLoader.HasField( tsc ) ) )
                {
                    // Each removal rewrites the stored summary, so later removals work on the
                    // already reduced text.
                    this.context.TextSummary = MergeDataUtility.RemoveDataField( this.context.TextSummary, textSummaryColumn );
                }
            }

            string[] blurbSummaryColumns = MergeDataUtility.GetDataFields( this.context.BlurbSummary, true );
            foreach ( string blurbSummaryColumn in blurbSummaryColumns.Where( bsc => !dataLoader.HasField( bsc ) ) )
            {
                this.context.BlurbSummary = MergeDataUtility.RemoveDataField( this.context.BlurbSummary, blurbSummaryColumn );
            }

            string[] defaultSummaryColumns = MergeDataUtility.GetDataFields( this.context.Summary, true );
            foreach ( string defaultSummaryColumn in defaultSummaryColumns.Where( dsc => !dataLoader.HasField( dsc ) ) )
            {
                this.context.Summary = MergeDataUtility.RemoveDataField( this.context.Summary, defaultSummaryColumn );
            }

            shouldUpdateSummaryData = false;
        }

        private void AddNewColumn()
        {
        }

        private void AddNewCalculatedColumn()
        {
        }

        /// <summary>
        /// Offers a new chart only when the preview has groupings or subtotals. The dialog gets the
        /// subtotal definitions with the first grouping column placed first as a GroupedBy entry.
        /// When the user confirms, the chart is added through the service on a background thread.
        /// </summary>
        public void AddNewChart(ChartType chartType)
        {
            if(this.context == null)
                return;

            if (this.context.Preview == null)
                return;

            // A preview with neither groupings nor subtotals has nothing to chart, so no dialog
            // opens.
            if (this.context.Preview.ClientGroupBy.Length == 0 && this.context.Preview.SubTotals.Length == 0)
                return;

            SubCalcFieldDefinition firstGrouping = null;

            // Only ClientGroupBy[0] becomes a grouping entry.
            if ( !ArrayUtilities.IsEmpty(this.ReportContext.Preview.ClientGroupBy) )
            {
                string firstCol = this.ReportContext.Preview.ClientGroupBy[0];
                firstGrouping = new SubCalcFieldDefinition()
                {
                    FieldName = firstCol,
                    TypeOfCalc = CalculationType.GroupedBy
                };
            }


            List<SubCalcFieldDefinition> subtotals = new List<SubCalcFieldDefinition>();

            foreach ( SubCalcFieldDefinition s in this.ReportContext.Preview.SubTotals )
            {
                // Skips a subtotal identical to the grouping entry, so it is not listed twice. The
                // new entry's OutputName keeps its default value, so only subtotals with that same
                // value match.
                if ( firstGrouping != null &&
                     s.FieldName == firstGrouping.FieldName &&
                     s.TypeOfCalc == firstGrouping.TypeOfCalc &&
                     s.OutputName == firstGrouping.OutputName )
                    continue;

                subtotals.Add( s );
            }
            

            if ( firstGrouping != null )
            {
                subtotals.Insert( 0, firstGrouping );
            }
            

            var dlg = new AddChartDialog();
            // The handler is attached before ShowDialog. Only a true DialogResult adds the chart;
            // cancel or close leaves the report unchanged.
            dlg.Closed += delegate 
            {
                if ( dlg.DialogResult == true )
                {
                    var chartInfo = dlg.ChartInfo;
                    SilverDispatcher.StartSafeThread( () =>
                    {
                        // The dialog's title, type and field definitions are sent as chosen; the
                        // final argument is always null here.
                        ReportingService.AddChart( SilverServices.Context, context.ReportContextID, chartInfo.Title,
                            chartInfo.ChartType, chartInfo.FieldsDefinition, null );
                        ClientEventsHandler.GetNow();
                    } );
                }
            };
            dlg.ShowDialog( chartType, subtotals.ToArray() );
        }

        /// <summary>
        /// Tracks the active tab and announces the selection: a DesignerTabItem becomes the
        /// selected component, and any other tab passes null.
        /// </summary>
        private void TabControl_OnSelectionChanged( object sender, SelectionChangedEventArgs e )
        {
            // Selectors inside the tabs raise SelectionChanged too (it bubbles in WPF).
            if ( e.OriginalSource != sender )
                return;
            var tabControl = sender as TabControl;
            if ( tabControl == null )
                return;

            // Stored before notifying, so listeners that read ActiveTab see the new tab.
            this.StoreLastTabItem( tabControl );
            
            if ( tabControl.SelectedItem is DesignerTabItem )
            {
                this.OnComponentSelected( ( DesignerTabItem ) tabControl.SelectedItem );
            }
            else
            {
                this.OnComponentSelected( null );
            }
        }

        private void StoreLastTabItem(TabControl sender)
        {
            if ( sender != null)
                ActiveTab = sender.SelectedItem as TabItem;
        }

        /// <summary>
        /// Last tab selected on a TabControl that reached TabControl_OnSelectionChanged; null when
        /// that selection is not a TabItem.
        /// </summary>
        public TabItem ActiveTab { get; private set; }

        public string[] GroupedColumns
        {
            get { return this.reportGrid.GroupByColumns; }
        }

        /// <summary>
        /// An indeterminate (null) checkbox state counts as false.
        /// </summary>
        public bool LimitRows { get { return cbLimitResults.IsChecked ?? false; } }

        #region Drag and Drop support

        /// <summary>
        /// Component last passed to OnComponentSelected, exposed as SelectedComponent.
        /// </summary>
        private ISilverReportComponent currentComponent = null;

        /// <summary>
        /// Registers a dropped element with the report on a worker thread; a returned remote
        /// context id marks success. On the UI thread it then raises DataSourceAdded and puts the
        /// element in the strip, and for a data source it reloads the available fields. A null id
        /// leaves everything unchanged.
        /// </summary>
        public void ProcessDropElement( SilverReportElement element )
        {
            if ( element == null )
                return;

            SilverDispatcher.StartThread( () =>
            {
                // The id returned by the service is stored on the element, which later matching by
                // RemoteContextID relies on.
                element.RemoteContextID = ReportingService.AddFilterToReport( SilverServices.Context, this.context.ReportContextID, element.ElementRegistrationID, element.ComponentName );

                if ( element.RemoteContextID != null )
                {
                    SilverDispatcher.Send( () =>
                    {
                        // Raised before the element is listed, with this layout as sender.
                        this.OnDataSourceAdded( this );

                        if ( element.IsDataSource )
                        {
                            this.AddDataSource( element );
                        }
                        else
                        {
                            this.AddDataFilter( element );
                        }
                    } );

                    if ( element.IsDataSource)
                    {
                        // New data sources bring new columns, so the field list is reloaded from
                        // the service.
                        this.context.AvailableFields = ReportingService.GetColumnsForReport( SilverServices.Context, this.context.ReportContextID );
                    }

                    ClientEventsHandler.GetNow();
                }
            } );
        }

        #endregion

        /// <summary>
        /// Toolbox nodes and data source tree nodes both enter the same drop path.
        /// </summary>
        internal void AddNode( ReportElementToolboxNode node )
        {
            ProcessDropElement( new SilverReportElement( node ) );
        }

        internal void AddNode( DataSourceNode node )
        {
            ProcessDropElement( new SilverReportElement( node ) );
        }

        /// <summary>
        /// Applies a changed chart definition to its existing tab: new header, chart info and
        /// setup, then a redraw. Throws for null, and does nothing when no tab holds that chart's
        /// remote context id.
        /// </summary>
        public void UpdateChart( ChartInfo chartInfo )
        {
            if ( chartInfo == null )
                throw new ArgumentNullException( "chartInfo" );

            DesignerChartTabItem designerChartTabItem = ( DesignerChartTabItem ) this.tabDesignerTabs.Items.FirstOrDefault( i => i is DesignerChartTabItem && ( i as DesignerChartTabItem ).RemoteContextID == chartInfo.ObjectContextID );
            if ( designerChartTabItem == null )
                return;

            designerChartTabItem.Header = chartInfo.Title ?? string.Format( "{0} chart", chartInfo.ChartType );
            designerChartTabItem.Chart.ChartInfo = chartInfo;
            if ( chartInfo.UseTotals )
            {
                if ( this.LimitRows )
                    designerChartTabItem.Chart.Setup( (int) limitCount.Value );
                else
                    designerChartTabItem.Chart.Setup( context.Preview.TotalRows );
            }
            else
            {
                designerChartTabItem.Chart.Setup( this.chartSource );
            }
            designerChartTabItem.Chart.DrawChart();
        }

        #region Data source filter

        /// <summary>
        /// Component under the pointer at left-button down. It is compared at button up, so a press
        /// that drags off one item selects nothing.
        /// </summary>
        private ISilverReportComponent mouseDownSource;

        private void OnDataSourcesMouseButtonDown( object sender, MouseButtonEventArgs args )
        {
            // GetPosition(null) gives root coordinates for the hit test; the first
            // ISilverReportComponent in the hit list is used.
            mouseDownSource = VisualTreeHelper.FindElementsInHostCoordinates( args.GetPosition( null ), dataSourceFilter ).OfType<ISilverReportComponent>().FirstOrDefault();
        }

        /// <summary>
        /// Selects the pressed component only if the release lands on the same one; otherwise it
        /// passes null, which clears the selection. The pressed state is reset every time.
        /// </summary>
        private void OnDataSourcesMouseButtonUp( object sender, MouseButtonEventArgs args )
        {
            ISilverReportComponent component;
            Point mouseUpCoords = args.GetPosition( null );
            if ( mouseDownSource == VisualTreeHelper.FindElementsInHostCoordinates( mouseUpCoords, dataSourceFilter ).OfType<ISilverReportComponent>().FirstOrDefault() )
                component = mouseDownSource;
            else
                component = null;

            OnComponentSelected( component );

            mouseDownSource = null;
        }

        /// <summary>
        /// Where the right button went down, kept until the matching up event; null when no press
        /// is pending.
        /// </summary>
        private GlobalPoint mouseRightButtonDownLocation = null;

        private void OnDataSourcesRightMouseButtonDown( object sender, MouseButtonEventArgs args )
        {
            // Marked handled, so no other right-click handling runs for this press.
            mouseRightButtonDownLocation = ( GlobalPoint ) args;
            args.Handled = true;
        }

        /// <summary>
        /// Opens the element's context menu only when the release is at exactly the press point and
        /// lands on a source or filter with a remote context id. Menu actions come from the
        /// ReportDesigner when one is provided; otherwise the builder gets null handlers.
        /// </summary>
        private void OnDataSourcesRightMouseButtonUp( object sender, MouseButtonEventArgs args )
        {
            if ( mouseRightButtonDownLocation == null )
                return;

            // Both points are converted into this control's coordinates, so they can be compared
            // directly.
            Point mouseLocationWindow = mouseRightButtonDownLocation.GetPoint( this );
            Point mouseUpCoords = args.GetPosition( this );

            // we don't want dragging to show a context menu
            if ( mouseLocationWindow.X == mouseUpCoords.X && mouseLocationWindow.Y == mouseUpCoords.Y )
            {
                // Only SilverReportElement items get a menu; other components under the pointer
                // fall through to the reset below.
                var component = VisualTreeHelper.FindElementsInHostCoordinates( args.GetPosition( null ), dataSourceFilter ).OfType<ISilverReportComponent>().FirstOrDefault() as SilverReportElement;
                if ( component != null && !string.IsNullOrWhiteSpace( component.RemoteContextID ) )
                {
                    var designer = this.GetProvidedStuff<ReportDesigner>();
                    Action<ContextMenuItem> deleteSourceHandler = null, renameHandler = null, objectEditorHandler = null;
                    if ( designer != null )
                    {
                        deleteSourceHandler = designer.DeleteDataSourceMenuItemCallback;
                        renameHandler = designer.RenameFilter;
                        objectEditorHandler = designer.ObjectEditorMenuItemCallback;
                    }

                    var builder = new SilverReportElementContextMenuBuilder( component, deleteSourceHandler, renameHandler, objectEditorHandler );

                    // The menu opens with a loading placeholder, and its builder supplies the real
                    // actions.
                    var menu = new ContextMenuView( new[] { new ContextMenuPlaceholderItem( builder, "loading actions..." ) } );
                    menu.StickTo = ( GlobalPoint ) args;
                    menu.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    menu.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                    menu.AutoHideMenu = menu.AutoCloseMenu = true;
                    menu.Show();
                    args.Handled = true;
                }
            }
            mouseRightButtonDownLocation = null;
        }

        #endregion

        /// <summary>
        /// Raised with the newly selected report component, or with the selected tab when that tab
        /// is itself a component.
        /// </summary>
        public event Action<ISilverReportComponent> ComponentSelected;

        /// <summary>
        /// Raised instead of ComponentSelected when the cell layout tab is selected and no
        /// component is, carrying the template's property context.
        /// </summary>
        public event Action<IContextProvider> LocalComponentSelected;

        /// <summary>
        /// Records the new selection and notifies listeners, even when the component did not
        /// change. With no component, the selected tab decides: the cell layout tab raises
        /// LocalComponentSelected, a tab that is a component is reported itself, and any other tab
        /// reports null.
        /// </summary>
        private void OnComponentSelected( ISilverReportComponent component )
        {
            if ( component != currentComponent )
            {
                currentComponent = component;

                // a component other than a data source or filter was selected, so unselect
                // the data sources.
                if ( currentComponent != null && !( currentComponent is SilverReportElement ) )
                    dataSourceFilter.UnselectDataSources();
            }

            if ( this.tabDesignerTabs == null )
                return;

            if ( currentComponent == null )
            {
                if ( this.tabDesignerTabs.SelectedItem != null )
                {
                    if ( this.tabDesignerTabs.SelectedItem == this.tabCellSummary )
                    {
                        var cts = cellTemplateConfig.GetTemplatePropertiesContext();
                        if ( this.LocalComponentSelected != null )
                            this.LocalComponentSelected( cts );
                    }
                    else if ( this.tabDesignerTabs.SelectedItem is ISilverReportComponent )
                    {
                        if ( this.ComponentSelected != null )
                            this.ComponentSelected( ( ISilverReportComponent ) this.tabDesignerTabs.SelectedItem );
                    }
                    else
                    {
                        if ( this.ComponentSelected != null )
                            this.ComponentSelected( component );
                    }
                }

            }
            else
            {
                if ( ComponentSelected != null )
                    ComponentSelected( component );
            }
        }

        /// <summary>
        /// Setting this goes through OnComponentSelected, so it also raises the selection events.
        /// </summary>
        public ISilverReportComponent SelectedComponent
        {
            get
            {
                return this.currentComponent;
            }
            set
            {
                OnComponentSelected( value );
            }
        }

        public delegate void DataSourceAddedEventHandler( object sender );
        public event DataSourceAddedEventHandler DataSourceAdded;

        private void OnDataSourceAdded( object sender )
        {
            
            if ( DataSourceAdded != null )
                DataSourceAdded( sender );
        }

        /// <summary>
        /// The getter returns the editor's PortableText while the setter writes Text; null becomes
        /// empty text.
        /// </summary>
        public string PreviewMergeData
        {
            get { return previewSummaryEditor.PortableText; }
            set
            {
                previewSummaryEditor.Text = value ?? string.Empty;
            }
        }

        /// <summary>
        /// Unlike the other three properties, this one reads back Text rather than PortableText.
        /// </summary>
        public string PreviewMergeTextData
        {
            get
            {
                return textSummaryEditor.Text;
            }
            set
            {
                textSummaryEditor.Text = value ?? string.Empty;
            }
        }

        public string PreviewMergeBlurbData
        {
            get { return blurbSummaryEditor.PortableText; }
            set { blurbSummaryEditor.Text = value ?? string.Empty; }
        }

        public string PreviewCalendarData
        {
            get { return calendarSummaryEditor.PortableText; }
            set { calendarSummaryEditor.Text = value ?? string.Empty; }
        }

        /// <summary>
        /// Marks the host ReportDesigner as having unsaved changes, if one is provided.
        /// </summary>
        private void SetDesignerDirty()
        {
            var designer = this.GetProvidedStuff<ReportDesigner>();
            if ( designer != null )
                designer.IsDirty = true;
        }

        /// <summary>
        /// Stores the rich text in context.Summary, or null when the plain text is empty, so an
        /// editor holding only formatting counts as no summary. It then updates the tab marker and
        /// marks the designer dirty.
        /// </summary>
        private void OnPreviewSummaryChanged( object sender, EventArgs e )
        {
            string plainText = this.previewSummaryEditor.PlainText;
            if ( string.IsNullOrEmpty( plainText ) )
                context.Summary = null;
            else
                context.Summary = this.previewSummaryEditor.Text;

            UpdateHeaderStyle( tabSummary, plainText );

            SetDesignerDirty();
        }

        private void OnTextSummaryChanged( object sender, EventArgs e )
        {
            string plainText = this.textSummaryEditor.PlainText;
            if ( string.IsNullOrEmpty( plainText ) )
                context.TextSummary = null;
            else
                context.TextSummary = this.textSummaryEditor.Text;

            UpdateHeaderStyle( tabTextSummary, plainText );

            SetDesignerDirty();
        }

        private void OnBlurbSummaryChanged( object sender, EventArgs e )
        {
            string plainText = this.blurbSummaryEditor.PlainText;
            if ( string.IsNullOrEmpty( plainText ) )
                context.BlurbSummary = null;
            else
                context.BlurbSummary = this.blurbSummaryEditor.Text;

            UpdateHeaderStyle( tabBlurbSummary, plainText );

            SetDesignerDirty();
        }

        /// <summary>
        /// Same as the other summary handlers, but with no header marker update for the calendar
        /// tab.
        /// </summary>
        private void OnCalendarSummaryChanged( object sender, EventArgs e )
        {
            string plainText = this.calendarSummaryEditor.PlainText;
            if ( string.IsNullOrEmpty( plainText ) )
                context.CalendarSummary = null;
            else
                context.CalendarSummary = this.calendarSummaryEditor.Text;

            SetDesignerDirty();
        }

        /// <summary>
        /// Only SummaryTabItem tabs carry the has-summary marker; other tabs are left alone.
        /// </summary>
        private void UpdateHeaderStyle(TabItem tab, string text)
        {
            if ( !( tab is SummaryTabItem ) )
                return;

            if ( string.IsNullOrEmpty( text ) )
                ( ( SummaryTabItem ) tab ).HasSummary = false;
            else
                ( ( SummaryTabItem ) tab ).HasSummary = true;
        }

        /// <summary>
        /// Refreshes only when auto-preview is checked. The row-limit handlers go through here.
        /// </summary>
        public void UpdatePreview()
        {
            if ( cbAutoPreview.IsChecked ?? false )
                RefreshPreview( true );
        }

        /// <summary>
        /// Fetches a design preview for the current folder and context on the reporting thread
        /// pool, with the row limit when enabled. On the UI thread it then stores the result and
        /// rebuilds the views. A call made while a fetch is running is dropped, not queued.
        /// </summary>
        public void RefreshPreview( bool previewOnly = true )
        {
            if ( ReportContext == null )
                return;

            if ( isUpdatingPreview )
                return; 

            if ( !isUpdatingPreview )
            {
                isUpdatingPreview = true;

                int? rowCount = this.LimitRows ? ( int? ) limitCount.Value : null;

                // Ids and the limit are read on the UI thread before the worker starts.
                string contextId = ReportContext.ReportContextID;
                string folderId = this.context.FolderId;
                DesignReportResultData data = null;
                LocalServicesHelper.ReportingThreadPool.RunAsync( () =>
                {
                    data = ReportingService.GetDesignPreview( SilverServices.Context, folderId, contextId, rowCount );
                }, args =>
                {
                    SilverDispatcher.Send( () =>
                    {
                        // On error the previous preview stays in place; RefreshPreviewCompleted
                        // runs either way and shows the error bar.
                        if ( args.Error == null )
                            GetPreviewData( data, previewOnly );

                        RefreshPreviewCompleted( args );
                    } );
                } );
            }
            else
            {
                this.designerViews.UpdateViews( this.tabDesignerTabs );
                if ( designerViews.Views.Count > 0 )
                    tabbedViews.SelectedIndex = tabDesignerTabs.SelectedIndex;
            }
        }

        /// <summary>
        /// Stores the result in the context first, so the summary cleanup and RefreshDataSource
        /// both read the new preview.
        /// </summary>
        private void GetPreviewData( DesignReportResultData result, bool previewOnly )
        {
            if ( this.context == null )
                return;
            this.context.Preview = result;

            if ( shouldUpdateSummaryData )
               UpdateReportSummaryData();

            RefreshDataSource( previewOnly );
        }

        /// <summary>
        /// Shared completion for the background service calls here. It reopens RefreshPreview and
        /// shows the error bar when an error occurred, hiding it otherwise, so a later success
        /// hides an earlier error.
        /// </summary>
        private void RefreshPreviewCompleted( RunWorkerCompletedEventArgs completedArgs )
        {
            this.isUpdatingPreview = false;

            // store the exception on this tag for later ( when pressing the show error button )
            this.showExceptionButton.Tag = completedArgs.Error;
            this.previewErrorHost.Visibility = completedArgs.Error != null ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Shows details of the error stored in the button's Tag; nothing happens when the last
        /// completion had no error.
        /// </summary>
        void OnShowExceptionButtonClick( object sender, RoutedEventArgs e )
        {
            if ( this.showExceptionButton.Tag is Exception )
            {
                SilverErrorPopup.ShowErrorPopup((Exception)showExceptionButton.Tag);
            }
        }

        void OnButtonHidePreviewErrorHostClick( object sender, RoutedEventArgs e )
        {
            this.previewErrorHost.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Shows the SQL text of the current preview, or empty text when there is no preview.
        /// </summary>
        void OnButtonShowSQLClicked( object sendet, RoutedEventArgs e )
        {
            var window = new ShowSqlDialog();
            window.ShowDialog( context.Preview != null ? context.Preview.SQLText : string.Empty );
        }

        void bnRefreshPreview_Click( object sender, RoutedEventArgs e )
        {
            RefreshPreview( true );
        }

        /// <summary>
        /// Removes the strip item with the given remote context id, searching data sources first
        /// and then filters; at most one item is removed. Removing a data source flags the
        /// summaries for field cleanup on the next preview.
        /// </summary>
        public void RemoveFilter( string filterContextID )
        {
            bool removed = false;

            foreach ( SilverReportElement dataSource in dataSourceFilter.SelectedDataSources )
            {
                if ( dataSource.RemoteContextID == filterContextID )
                {
                    // The break right after the removal ends the enumeration before the changed
                    // collection is read again.
                    dataSourceFilter.SelectedDataSources.Remove( dataSource );
                    removed = true;
                    shouldUpdateSummaryData = true;
                    break;
                }
            }

            if(!removed)
            {
                foreach ( SilverReportElement filter in dataSourceFilter.SelectedFilters )
                {
                    if ( filter.RemoteContextID == filterContextID )
                    {
                        dataSourceFilter.SelectedFilters.Remove( filter );
                        removed = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Creates the deferred summary data loaders when the user switches to a summary tab after
        /// a preview arrived while another tab was showing.
        /// </summary>
        private void OnDesignerTabSelectionChanged( object sender, SelectionChangedEventArgs e )
        {
            if ( !shouldRefreshSummaries )
                return;

            if ( this.tabDesignerTabs.SelectedItem == this.tabSummary ||
                 this.tabDesignerTabs.SelectedItem == this.tabBlurbSummary ||
                 this.tabDesignerTabs.SelectedItem == this.tabTextSummary ||
                    this.tabDesignerTabs.SelectedItem == tabCalendarSummary )
            {
                RefreshSummariesTab();
            }
        }

        /// <summary>
        /// Enables the count box only while limiting; a null check state counts as unchecked.
        /// </summary>
        void cbLimitResults_Checked( object sender, RoutedEventArgs e )
        {
            this.limitCount.IsEnabled = this.cbLimitResults.IsChecked ?? false;
            if ( this.ReportContext != null )
                UpdatePreview();
        }

        void limitCountValueChanged( object sender, RoutedEventArgs e )
        {
            if ( this.ReportContext != null )
                UpdatePreview();
        }

        /// <summary>
        /// Asks for confirmation before deleting the chart of the given tab. The tab travels in the
        /// dialog's Tag to DeleteChartConfirmed.
        /// </summary>
        private void RemoveChart( TabItem chartTabItem )
        {
            string message = string.Format( "Do you want to remove {0} chart view?", chartTabItem.Header );
            var dialog = MessageDialog.Question( message, MessageDialogButton.YesNo, DeleteChartConfirmed );
            dialog.Tag = chartTabItem;
        }

        /// <summary>
        /// Remove-chart button on a chart tab. It asks to confirm removal of the currently selected
        /// tab, whichever tab raised the click.
        /// </summary>
        private void OnRemoveChartClick( object sender, RoutedEventArgs e )
        {
            if ( this.tabDesignerTabs.SelectedItem is DesignerChartTabItem )
            {
                string msg = "Do you want to drop this Chart?";
                var dialog = MessageDialog.Question( msg, MessageDialogButton.YesNo, DeleteChartConfirmed );
                dialog.Tag = this.tabDesignerTabs.SelectedItem;
            }
        }

        /// <summary>
        /// Only a No answer cancels; any other result removes the chart through the service
        /// asynchronously. This handler does not touch the tab itself; RefreshCharts drops tabs
        /// whose charts are no longer in the preview.
        /// </summary>
        private void DeleteChartConfirmed( MessageDialogBase dialog, MessageDialogEventArgs args )
        {
            if ( args.MessageDialogResult == MessageDialogButton.No )
                return;

            var tabItem = dialog.Tag as DesignerChartTabItem;

            if ( tabItem == null )
                return;

            // The report and chart ids are passed as arguments, taken when the user confirms.
            SilverInvoker.SafeExecuteAsync( ( reportContextId, chartContextId ) =>
            {
                ReportingService.RemoveChart( SilverServices.Context, reportContextId, chartContextId );
                ClientEventsHandler.GetNow();
            }, this.ReportContext.ReportContextID, tabItem.RemoteContextID );
        }

        /// <summary>
        /// Opens the quick-add wizard for a calculated column, anchored to the quick-add link. It
        /// needs the ReportDesigner provider and does nothing without it.
        /// </summary>
        private void OnQuickAddColumnButtonClick( object sender, RoutedEventArgs e )
        {
            var designer = this.GetProvidedStuff<ReportDesigner>();
        
			if (designer == null)
				return;
			
			var firstStep = new QuickAddFirstStep(ReportingCategoryType.CalculatedColumn, designer);
			
			MiniWizardHelper.DisplayWizard(this.lnkQuickAddColumn, firstStep);
        }

        private void OnQuickAddChartButtonClick( object sender, RoutedEventArgs e )
        {
            var designer = this.GetProvidedStuff<ReportDesigner>();

			if (designer == null)
				return;
        }

        /// <summary>
        /// Render the debug layout for the report cell layout. This will draw the area on a ReportCell that a Wrap Panel inside that Cell
        /// considers can use to compute it's layout.
        /// </summary>
        void OnCheckShowDebugLayoutClick( object sender, RoutedEventArgs e )
        {
            // A null check state turns the debug layout off.
            this.cellsSummary.ShowLayoutDebug = this.checkShowDebugLayout.IsChecked ?? false;
        }
    }
}
