/*
 * Keeps the report viewer part in step with its report context and with notifications from other
 * parts: it re-renders the active view, shows or hides the pager and drives automatic and
 * event-driven refreshes. Folder, refresh-key and filter messages arrive on notification buses,
 * are checked against this part's folder and settings, and end in RunRefreshByEvent, which
 * executes temporizedRefreshAction. Filter messages first merge their values into the report
 * configuration. The report context raises loaded, refreshed, data-loaded and data-refreshed
 * events, which rebuild chartSource and call Refresh or RenderReport; these then restart the
 * one-shot auto-refresh timer. Setting IsBusy to true stops both timers, and UIDispose detaches
 * every handler before releasing the report context.
 */
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.Charting;
using NorbeTix.UI.Controls.DataGrid;
using NorbeTix.UI.Controls.Matrix;
using NorbeTix.UI.Core;
using NorbeTix.UI.Dialogs;
using static NorbeTix.UI.Extensions;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Providers;
using DecisionsFramework;
using DecisionsFramework.Data;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.Design.Flow.CoreSteps;
using DecisionsFramework.Design.Page;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Report;
using DecisionsFramework.Design.Report.Matrix;
using DecisionsFramework.Design.Report.Reporting;
using DecisionsFramework.Design.Report.Service;
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.Design.Report.SubcalcFields;
using DecisionsFramework.Design.UI;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Actions.ServerActions.Requests;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.Utilities;
using DecisionsFramework.Utilities.ErrorHandling;
using ImageTools;
using Welnotec.Components.Page.ReportViewer.Controls;
using Welnotec.Controls.Actions.Interfaces;
using Welnotec.Controls.ReportDesigner;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.ServiceModel;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using NorbeTix.UI.Export;



namespace Welnotec.Components.Page.ReportViewer
{
    public partial class ReportViewerPart : SilverPart,
         DecisionsFramework.Design.ConfigurationStorage.IBeforeWrite,
        NorbeTix.UI.Export.IPrintExport,
        IRunFlowHandler,
        IProvider<IRunFlowHandler>,
        IReadComplete,
        IReportSourceProvider,
        ITableTemplateProvider,
        IProvider<ITableTemplateProvider>,
        DecisionsFramework.Design.Page.IPrintExportEx
    {
        /// <summary>
        /// Each listener is bound to a specific bus; the three refresh message types go to
        /// overloads of OnRefreshReportByFolderOrKey chosen by message type, and
        /// ChangeReportValuesEvent is heard on the folder bus rather than the refresh bus.
        /// </summary>
        protected override void SubscribeToNotificationBusEvents()
        {
            this.AddListener<FolderEntitiesChangedMessage>( KnownNotificationBuses.FolderNotificationBus, OnFolderEntitiesChanged );
            this.AddListener<FolderChangedMessage>( KnownNotificationBuses.FolderNotificationBus, OnFolderChanged );
            this.AddListener<FolderRemovedMessage>( KnownNotificationBuses.FolderNotificationBus, OnFolderRemoved );
            this.AddListener<FolderAddedMessage>( KnownNotificationBuses.FolderNotificationBus, OnFolderAdded );
            this.AddListener<ReportDefinitionChangedMessage>( KnownNotificationBuses.ReportContextNotificationBus, OnReportContextChanged );
            this.AddListener<RefreshReportByFolderMessage>( KnownNotificationBuses.RefreshReportNotificationBus, OnRefreshReportByFolderOrKey );
            this.AddListener<RefreshReportByKeysMessage>( KnownNotificationBuses.RefreshReportNotificationBus, OnRefreshReportByFolderOrKey );
            this.AddListener<RefreshReportByFolderAndKeysMessage>( KnownNotificationBuses.RefreshReportNotificationBus, OnRefreshReportByFolderOrKey );
            this.AddListener<RuntimeFiltersChangedMessage>( KnownNotificationBuses.RefreshReportNotificationBus, OnRuntimeFilterValueChanged );
            this.AddListener<ChangeReportValuesEvent>( KnownNotificationBuses.FolderNotificationBus, OnFilterValueChanged );
            ReportClientEvents.Register();
        }

        /// <summary>
        /// Runs when the report view context first loads. It clears the busy state, then copies the
        /// loaded report id and name into the selector only when the header is shown and report
        /// selection is allowed, so the selector matches what is displayed.
        /// </summary>
        private void OnReportViewContextLoaded(object sender, EventArgs e)
        {
            SetIsBusy(false);

            if( !HideSilverpartHeader && AllowReportSelection )
            {
                if( reportSelector != null )
                {
                    reportSelector.SelectedReportId = reportContextInfo.ReportId;
                    reportSelector.SelectedReportName = reportContextInfo.ReportName;
                }
            }

            // With no result there is nothing to render, so the method stops here and neither
            // RenderReport nor UpdateRefreshTimer runs; the selector has still been updated.
            if( reportContextInfo.ReportViewResult == null )
                return;

            if( reportContextInfo.ReportViewContext != null )
                matrixOutputHost.ReportViewContext = reportContextInfo.ReportViewContext;

            RenderReport();
            UpdateRefreshTimer();
        }
        /// <summary>
        /// chartSource is rebuilt from the new aggregation data before InitializeChartViews so
        /// chart tabs use current totals; e.Value is passed on as the fullRefresh flag.
        /// </summary>
        private void OnReportViewContextRefreshed(object sender, BooleanEventArgs e)
        {
            if (reportContextInfo.ReportViewContext != null)
                chartSource = new ChartSource(reportContextInfo.ReportViewContext.ReportAggregationData);

            InitializeChartViews();
            UpdateTabsVisibility();
            Refresh(true, e.Value);
        }
        /// <summary>
        /// Newly loaded data is shown without a full grid re-render, so the grid path merges rows
        /// through RefreshGrid.
        /// </summary>
        private void OnReportViewContextDataLoaded(object sender, EventArgs e)
        {
            Refresh(false, false);
        }
        /// <summary>
        /// Same steps as OnReportViewContextRefreshed, but a full render is chosen by grid state:
        /// an uninitialized grid is rendered fully, an initialized one has its rows refreshed in
        /// place.
        /// </summary>
        private void OnReportViewContextDataRefreshed(object sender, EventArgs e)
        {
            if( reportContextInfo.ReportViewContext != null )
                chartSource = new ChartSource(reportContextInfo.ReportViewContext.ReportAggregationData);

            InitializeChartViews();
            UpdateTabsVisibility();
            Refresh(true, !grid.IsInitialized);
        }

        /// <summary>
        /// Raises HasSettings, then re-renders only the view in currentView; the other views are
        /// brought up to date when they become current. Afterwards it sets the pager and the quick
        /// add-column link, clears busy and re-arms the auto-refresh timer.
        /// </summary>
        void Refresh( bool keepSelection, bool fullRefresh = false )
        {
            OnPropertyChanged("HasSettings");
            if( reportContextInfo.ReportViewResult == null )
                return;

            if ( currentView == Views.Data )
            {
                if( grid != null )
                {
                    // While the grid reports a mouse operation, the whole refresh is abandoned
                    // here, which also skips the pager update, SetIsBusy(false) and the timer
                    // restart.
                    if( grid.MouseOperationInProgress )
                        return;

                    // A full refresh rebuilds grid mode; otherwise RefreshGrid merges the new rows
                    // into the existing source and tries to keep the selected row.
                    if( fullRefresh )
                        RenderGridMode();
                    else
                        RefreshGrid(true);
                }
            }
            else if( currentView == Views.Blurb )
            {
                RenderBlurbView();
            }
            else if (currentView == Views.Text) {
                RenderTextView(textModeGrid);
            }
            else if( currentView == Views.Calendar )
            {
                RenderCalendarView();
            }
            else if( currentView == Views.Cells )
            {
                RenderCellsView();
            }
            else if( currentView == Views.Charts )
            {
                RefreshCharts();
            }
            else if( currentView == Views.Matrix )
            {
                RenderMatrixView();
            }
            else if( currentView == Views.Tiles )
            {
                RenderTilesView();
            }

            if( reportContextInfo.ReportViewResult != null )
            {
                // Only the paged views (data, blurb, text and cells) use the pager, and only when
                // a tab is selected and there is more than one page: PageCount 3 shows it at
                // PageIndex, while PageCount 1 collapses it and resets it to page 0 of 1.
                bool usePager = tabReport.SelectedItem != null && ( currentView == Views.Data || currentView == Views.Blurb || currentView == Views.Text || currentView == Views.Cells );
                usePager &= reportContextInfo.ReportViewContext.PageCount > 1;

                if( usePager )
                {
                    dataPager.UpdatePager(reportContextInfo.ReportViewContext.PageIndex, reportContextInfo.ReportViewContext.PageCount, reportContextInfo.ReportViewContext.UnknownPageCount);
                    dataPager.Visibility = Visibility.Visible;
                }
                else
                {
                    dataPager.UpdatePager(0,1, false);
                    dataPager.Visibility = Visibility.Collapsed;
                }

                //Hide the "Add Column" link unless we explicitly allow the user to add columns
                bool canAddCols = reportContextInfo.Configuration.CanAddColumns.GetValueOrDefault();
                lnkQuickAddColumn.Visibility = canAddCols ? Visibility.Visible : Visibility.Collapsed;
            }

            // The timer is re-armed only after busy is cleared, because setting IsBusy to true
            // stops the auto-refresh timer.
            SetIsBusy(false);
            UpdateRefreshTimer();
        }

        /// <summary>
        /// Remembers the selected row's RowId plus the ids of the rows directly above and below it,
        /// updates gridDataSource, then reselects by id. Example: with index 5 selected, if that
        /// row is gone the row whose id was at index 4 is chosen, and failing that the one from
        /// index 6.
        /// </summary>
        void RefreshGrid(bool keepSelection)
        {
            ReportViewResult data = reportContextInfo.ReportViewResult ?? new ReportViewResult();

            // -1 means "no remembered row"; the lookups further down then find nothing, unless a
            // row really has RowId -1.
            int selectedIndex = -1;
            int rowId = -1;
            int rowAboveId = -1;
            int rowBellowId = -1;

            if (keepSelection && grid.SelectedItem != null)
            {
                selectedIndex = grid.SelectedIndex;
                if (selectedIndex > -1)
                {
                    rowId = gridDataSource[selectedIndex].RowId;

                    // Neighbours are recorded only when they exist: index 0 has no row above and
                    // the last index has no row below.
                    if (selectedIndex > 0)
                    {
                        rowAboveId = gridDataSource[selectedIndex-1].RowId;
                    }

                    if (selectedIndex+1 < gridDataSource.Count)
                    {
                        rowBellowId = gridDataSource[selectedIndex+1].RowId;
                    }
                }
            }

            if (reportContextInfo.ReportViewResult.RowDeltasComputed)
            {
                // When the result carries precomputed row deltas they are applied directly; a
                // false return only warns the user, and the grid still goes on to restore
                // selection and aggregations.
                bool refreshSuccessful = RefreshGridDataSource(data);

                if (!refreshSuccessful)
                    MessageBox.Show("Displayed data might be incorrect due to one or more missed grid rows.");
            }
            else
            {
                // this section is primarily for when we switch filtering or sorting on our grid; we should essentially recompute the new view of our data
                // off of the original resultset
                ReportRow[] previousRows = gridDataSource.ToArray();
                // A null Rows array is treated as empty, so the previous rows are compared against
                // an empty set.
                ReportRow[] currentRows = data.Rows ?? new ReportRow[] { };
                RefreshGridDataSource(previousRows, currentRows);
            }

            // locate our selected item (either the same one or the one above/below if it was removed/deleted using our row key ID)
            ReportRow selectedRow =
                gridDataSource.FirstOrDefault(row => row.RowId == rowId) ??
                gridDataSource.FirstOrDefault(row => row.RowId == rowAboveId) ??
                gridDataSource.FirstOrDefault(row => row.RowId == rowBellowId);

            // Aggregations come from the view context; without one they are set to null so totals
            // from an earlier result are not kept.
            if (reportContextInfo.ReportViewContext != null)
            {
                grid.Aggregations = reportContextInfo.ReportViewContext.ReportAggregationData;
            }
            else
            {
                grid.Aggregations = null;
            }

            // Forces the grid to lay out the updated data before a row is selected in it.
            grid.UpdateLayout();
            if (selectedRow != null)
            {
                SetGridSelectedRowId(grid, selectedRow.RowId);
            }
            else
            {
                // Nothing was selected before, or the selected row and both its neighbours are
                // gone, so the first row is selected.
                EnsureGridSelection(grid, 0);
            }
        }

        /// <summary>
        /// Rebuilds chartSource, then redraws each chart tab, meaning every tab not excluded by
        /// ChartTabPredicate. Charts that use totals are set up from the row count, all others from
        /// the aggregation data, and only ChartHost content is drawn.
        /// </summary>
        void RefreshCharts()
        {
            chartSource = new ChartSource(reportContextInfo.ReportViewContext.ReportAggregationData);
            foreach (TabItem tabItem in tabReport.Items.Where(item => ChartTabPredicate(item)))
            {
                ChartHost chartHost = tabItem.Content as ChartHost;
                if (chartHost != null)
                {
                    if (chartHost.ChartInfo.UseTotals)
                    {
                        chartHost.Setup(reportContextInfo.RowCount);
                    }
                    else
                    {
                        chartHost.Setup(chartSource);
                    }
                    chartHost.DrawChart();
                }
            }

        }

        #region IsBusy, Refresh, Autorefresh

        /// <summary>
        /// Entering the busy state stops both the auto-refresh timer and temporizedRefreshAction so
        /// no refresh fires during a load; leaving it does not restart them, which is left to
        /// UpdateRefreshTimer.
        /// </summary>
        [PropertyHidden]
        public override bool IsBusy
        {
            get
            {
                return base.IsBusy;
            }

            set
            {
                if( value )
                {
                    if( autoRefreshTimer != null )
                        autoRefreshTimer.Stop();

                    if( temporizedRefreshAction != null )
                        temporizedRefreshAction.Stop();
                }
                base.IsBusy = value;
            }
        }

        #endregion

        #region Refresh logic
        /// <summary>
        /// Creates the DispatcherTimer on first use, only when AutoRefresh is on and the interval
        /// is positive, then starts it. The interval is read only at creation, so later changes to
        /// AutoRefreshInterval do not reach an existing timer.
        /// </summary>
        void UpdateRefreshTimer()
        {
            if( !this.AutoRefresh )
                return;

            // During a grid mouse operation the timer is not started; it is armed again on a later
            // call.
            if (this.grid.MouseOperationInProgress)
                return;

            // if the timer is not already created, create it to do what we need
            if( autoRefreshTimer == null && this.AutoRefreshInterval > TimeSpan.Zero )
            {
                autoRefreshTimer = new DispatcherTimer();
                autoRefreshTimer.Interval = this.AutoRefreshInterval;
                autoRefreshTimer.Tick += new EventHandler(OnRefreshTimerTick);
            }

            // start our countdown to refresh
            if( autoRefreshTimer != null )
                autoRefreshTimer.Start();
        }

        /// <summary>
        /// The timer is stopped on its first tick so each countdown triggers a single RefreshData;
        /// it runs again only when UpdateRefreshTimer is next called, as Refresh does at its end.
        /// </summary>
        void OnRefreshTimerTick(object sender, EventArgs e)
        {
            // we only need to fire once
            if( autoRefreshTimer.IsEnabled )
                autoRefreshTimer.Stop();

            RefreshData();
        }

        /// <summary>
        /// Removal of any folder, not only this part's, refreshes the report when
        /// RefreshOnTreeChange is set; messages with a null FolderId are ignored.
        /// </summary>
        void OnFolderRemoved(FolderRemovedMessage message)
        {
            if( message.FolderId == null )
                return;

            if( RefreshOnTreeChange )
            {
                RunRefreshByEvent();
            }
        }

        /// <summary>
        /// Mirrors OnFolderRemoved: any added folder refreshes when RefreshOnTreeChange is set.
        /// </summary>
        void OnFolderAdded(FolderAddedMessage message)
        {
            if( message.FolderId == null )
                return;

            if( RefreshOnTreeChange )
            {
                RunRefreshByEvent();
            }
        }

        /// <summary>
        /// A change to another folder passes only with RefreshOnAnyFolderChange; then any of the
        /// three flags triggers the refresh. Example: FolderId "A", message for "B",
        /// RefreshOnAnyFolderChange false, so nothing happens.
        /// </summary>
        void OnFolderChanged( FolderChangedMessage message )
        {
            if( message.FolderId == null )
                return;

            // skip the event notification if the the event is not for us and we are not listening on all folders
            if( !RefreshOnAnyFolderChange && message.FolderId != this.FolderId )
                return;

            if( RefreshOnTreeChange || RefreshOnAnyFolderChange || RefreshOnCurrentFolderChange )
            {
                RunRefreshByEvent();
            }
        }

        void OnFolderEntitiesChanged(FolderEntitiesChangedMessage message)
        {
            // When the changed entity ids include this part's own FolderId the handler returns
            // without refreshing; otherwise RefreshOnContainedEntityChange decides. A null id list
            // counts as empty.
            if ((message.EntityIds ?? new string[] { }).Contains(FolderId))
                return;

            if( RefreshOnContainedEntityChange )
            {
                RunRefreshByEvent();
            }
        }

        void OnRefreshReportByFolderOrKey(RefreshReportByFolderMessage message)
        {
            // A folder-only request refreshes when that mode is enabled and the folder id matches
            // exactly.
            if (RefreshReportByFolder && FolderId == message.FolderId)
                RunRefreshByEvent();
        }

        void OnRefreshReportByFolderOrKey(RefreshReportByKeysMessage message)
        {
            // A keys-only request is checked against this part's own FolderId, so the folder test
            // in the shared overload always passes and only the keys matter.
            if (RefreshReportByKey)
                OnRefreshReportByFolderOrKey(FolderId, message.Keys);
        }

        void OnRefreshReportByFolderOrKey(RefreshReportByFolderAndKeysMessage message)
        {
            if (RefreshReportByFolderAndKey)
                OnRefreshReportByFolderOrKey(message.FolderId, message.Keys);
        }

        /// <summary>
        /// Refreshes at most once, on the first incoming key found in RefreshReportKeys. Example:
        /// RefreshReportKeys {"x","y"} and keys {"z","y"} refresh on "y"; empty configured keys or
        /// null incoming keys never refresh.
        /// </summary>
        void OnRefreshReportByFolderOrKey(string folderId, string[] keys)
        {
            if (FolderId != folderId)
                return;

            if (ArrayUtilities.IsEmpty(RefreshReportKeys))
                return;

            foreach (string key in keys ?? new string[] { })
            {
                if (this.RefreshReportKeys.Contains(key))
                {
                    RunRefreshByEvent();
                    break;
                }
            }
        }

        /// <summary>
        /// Checks folder and context, then converts the event into a RuntimeFiltersChangedMessage
        /// so both message kinds share one merge path.
        /// </summary>
        void OnFilterValueChanged( ChangeReportValuesEvent message )
        {
            if (message == null)
                return;

            // skip the event notification if the the event is not for us.
            if (FolderId != message.FolderId)
                return;

            if (reportContextInfo == null)
                return;

            OnRuntimeFilterValueChanged(RuntimeFiltersChangedMessage.FromChangeReportValuesEvent(message));
        }

        /// <summary>
        /// Merges incoming filter values into a list copied from Configuration.FilterValues, keyed
        /// "FilterName.PropertyName", and refreshes only if at least one incoming filter matched a
        /// known name.
        /// </summary>
        void OnRuntimeFilterValueChanged(RuntimeFiltersChangedMessage message)
        {
            if (message == null)
                return;

            // skip the event notification if the the event is not for us.
            if (message.SourceId == ComponentId)
                return;

            if (FolderId != message.FolderId)
                return;

            if (reportContextInfo == null)
                return;

            bool somethingChanged = false;
            List<DataPair> pairs = new List<DataPair>(reportContextInfo.Configuration.FilterValues);

            // go filter by filter
            foreach (var filter in message.Messages)
            {
                // we need this outer loop so we can find all the filters when the incoming message was from the designer
                // this will not iterate more than once when the incoming message is the result of a report context refresh
                List<string> filtersToCheck = new List<string>();

                // if the incoming filter change event was fired from the designer, check agains all known filters
                if ( message.SourceId == Guid.Empty )
                {
                    filtersToCheck.AddRange(reportContextInfo.RuntimeFilters);
                }

                // always check the filters shared by this report that may not be part of this report editor
                filtersToCheck.AddRange(reportContextInfo.SharedFilters);

                // A name present in both lists matches twice; the second pass finds the pair added
                // by the first and writes the same value, so no duplicate pair is created.
                foreach (string filterName in filtersToCheck)
                {
                    // if we are changing one of our filters, re-apply the values
                    if (0 == string.Compare(filter.FilterName, filterName, StringComparison.InvariantCulture))
                    {
                        // look for a property filter
                        string filterFormattedName = string.Format("{0}.{1}", filter.FilterName, filter.PropertyName);
                        // Example: FilterName "Region" and PropertyName "Code" give the key
                        // "Region.Code".
                        DataPair runtimeFilter = pairs.FirstOrDefault(pair => pair.Name == filterFormattedName);

                        // update or add a rule filter for this filter
                        if (runtimeFilter != null)
                        {
                            // pairs holds the same DataPair objects as FilterValues, so updating a
                            // found pair also changes it in the existing configuration array.
                            runtimeFilter.OutputValue = filter.Value;
                        }
                        else
                        {
                            runtimeFilter = new DataPair()
                            {
                                Name = filterFormattedName,
                                OutputValue = filter.Value
                            };
                            pairs.Add(runtimeFilter);
                        }

                        somethingChanged = true;
                    }
                }
            }

            if (somethingChanged)
            {
                // one or more filters changed our scope; refresh the report
                reportContextInfo.ChangedRuntimeFilters.AddRange(pairs.ToArray());
                reportContextInfo.Configuration.FilterValues = pairs.ToArray();
                RunRefreshByEvent();
            }
        }

        /// <summary>
        /// Every notification-driven refresh goes through temporizedRefreshAction rather than
        /// reloading at once; IsBusy and UIDispose stop this action.
        /// </summary>
        void RunRefreshByEvent()
        {
            temporizedRefreshAction.Execute();
        }
        #endregion

        /// <summary>
        /// Ignores the message while no context exists, while it is loading or while it has no view
        /// context.
        /// </summary>
        void OnReportContextChanged(ReportDefinitionChangedMessage message)
        {
            if( this.ReportContextInfo == null )
                return;

            if( this.ReportContextInfo.IsLoading )
                return;

            if( this.ReportContextInfo.ReportViewContext == null )
                return;

            // NOTE: only refresh if this is another editor changing this report, do NOT trigger this action for ourselves
            if( message.ReportContextId != this.ReportContextInfo.ReportViewContext.ContextId && message.ReportId == this.ReportContextInfo.ReportViewContext.ReportId )
            {
                string question = "Report definition was changed. Do you want to refresh this view?";
                MessageDialogButton confirmButton = MessageDialogButton.YesNo;
                MessageDialogClosedEvent messageAction = delegate( MessageDialogBase sender, MessageDialogEventArgs args )
                {
                    if( args.MessageDialogResult == MessageDialogButton.Yes )
                        LoadReport( this.dataSourcePageIndex );
                };
                MessageDialog.Question( question, confirmButton, messageAction );
            }
        }

        /// <summary>
        /// Stops both timers and the text-mode selection timer, closes the embedded filter editor
        /// and unhooks grid, selector and context handlers, then empties the grid source and
        /// releases the context before base disposal.
        /// </summary>
        protected override void UIDispose(bool disposing)
        {
            if (disposing)
            {
                if( autoRefreshTimer != null )
                {
                    autoRefreshTimer.Stop();
                    autoRefreshTimer.Tick -= new EventHandler(OnRefreshTimerTick);
                    autoRefreshTimer = null;
                }

                if( this.temporizedRefreshAction != null )
                    this.temporizedRefreshAction.Stop();

                if (this.textModeSelectionChangedTimer != null)
                    this.textModeSelectionChangedTimer.Stop();

                if( embeddedFilterEditor != null )
                {
                    IsEmbeddedFilterEditorVisible = Visibility.Collapsed;
                    embeddedFilterEditor.Close();
                }

                if (grid != null)
                {
                    grid.MouseOperationProgressChanged -= OnGridMouseOperationProgressChanged;
                    grid.GridSettingsChanged -= OnGridSettingsChanged;
                    grid.SelectedRowChanged -= OnGridSelectedRowChanged;
                    // These callbacks are assigned rather than subscribed, so they are cleared by
                    // setting them to null.
                    grid.SelectedRowActionsLoaded = null;
                    grid.SelectedRowsActionsLoaded = null;
                    // textModeGrid is unhooked only when grid is not null.
                    textModeGrid.SelectedRowChanged -= OnGridSelectedRowChanged;
                    grid.DataSource = null;

                }

                if( gridDataSource != null )
                {
                    gridDataSource.Clear();
                }

                if( reportSelector != null )
                {
                    reportSelector.ReportSelected -= OnSelectedReportChanged;
                    reportSelector.SnapshotSelected -= OnSelectedSnapshotChanged;
                }

                if ( reportContextInfo != null )
                {
                    // Handlers are removed before Release so no context event reaches this part
                    // once it is disposed.
                    reportContextInfo.ReportViewContextLoaded -= OnReportViewContextLoaded;
                    reportContextInfo.ReportViewContextRefreshed -= OnReportViewContextRefreshed;
                    reportContextInfo.ReportViewContextDataLoaded -= OnReportViewContextDataLoaded;
                    reportContextInfo.ReportViewContextDataRefreshed -= OnReportViewContextDataRefreshed;
                    reportContextInfo.Release();
                }
            }

            base.UIDispose(disposing);
        }

        #region Snapshots

        /// <summary>
        /// Shows the save dialog for the current report; on a positive result the new snapshot is
        /// added to the selector.
        /// </summary>
        void SaveSnapshot()
        {
            SaveSnapshotDialog dialog = new SaveSnapshotDialog();
            dialog.ReportId = reportContextInfo.ReportId;
            dialog.Closed += delegate
            {
                if( dialog.DialogResult.GetValueOrDefault() )
                {
                    OnSnapshotSaved(dialog.ReportId, dialog.SnapshotName);
                }
            };
            dialog.Show();
        }

        void OnSnapshotSaved( string reportId, string snapshotName )
        {
            // Nothing is added when report selection is off or no selector exists.
            if( AllowReportSelection && reportSelector != null )
                reportSelector.AddSnapshot( reportId, snapshotName );
        }

        #endregion

        #region Charting
        /// <summary>
        /// Chart tabs are found by exclusion: any tab item that is not one of the seven fixed view
        /// tabs counts as a chart tab.
        /// </summary>
        private bool ChartTabPredicate(object item )
        {
            return item != tiGrid &&
                    item != tiMatrix &&
                    item != tiStackedView &&
                    item != tiCalendarView &&
                    item != tiBlurbView &&
                    item != tiTextView &&
                    item != tiCellsView;
        }
        #endregion
        private void BrowseAggregationIntersection( IntersectionData intersection )
        {
            // Opens a drill-down of the rows behind an aggregation cell, using this part's
            // DataDrillView and GridModeNavigateBehavior.
            DataDrillDown.ShowData(this.ReportContextInfo, intersection, false, this.DataDrillView, GridModeNavigateBehavior);
        }

        #region Add Chart
        private void OnAddChartClick(object sender, RoutedEventArgs e)
        {
            AddAdHocChart();
        }

        private void OnRemoveChartClick(object sender, RoutedEventArgs e)
        {
            RemoveAdHocChart();
        }

        //basically what this is doing is pulling out the subcalc field collection if there is one 
        //and putting count at the head of the list, if not this initializes the list
        private void AddAdHocChart()
        {
            // Needs a loaded view context and at least one group; the first group becomes the
            // field for the leading count measure.
            if (reportContextInfo == null)
                return;
            if (reportContextInfo.ReportViewContext == null)
                return;
            if (ArrayUtilities.IsEmpty(reportContextInfo.Groups))
                return;
            string targetField = reportContextInfo.Groups[0];

            SubCalcFieldDefinition countMeasure = new SubCalcFieldDefinition()
            {
                FieldName = targetField,
                TypeOfCalc = CalculationType.Count
            }; //used to ensure that is used first and is count

            List<SubCalcFieldDefinition> measures = new List<SubCalcFieldDefinition>();

            // Subtotals with no field name, or on the same field as the count, are dropped.
            // Example: Groups ["Region"] and SubTotals Sum(Amount), Avg(Region) give measures
            // [Count(Region), Sum(Amount)].
            foreach (SubCalcFieldDefinition fieldDef in reportContextInfo.ReportViewContext.SubTotals)
            {
                if (fieldDef.FieldName == null)
                    continue;

                if (fieldDef.FieldName.Equals(countMeasure.FieldName))
                    continue;
                measures.Add(fieldDef);
            }

            measures.Insert(0, countMeasure);

            AddChartDialog dlg = new AddChartDialog();
            dlg.Closed += ( sender, e ) =>
            {
                if( dlg.DialogResult.GetValueOrDefault() )
                {
                    // The chart is created only when the dialog closes with a positive result,
                    // using the target, measure, type and labels picked in it.
                    AddNewChart( dlg.Target, dlg.Measure, dlg.ChartType, dlg.MeasureLabel, dlg.RecordCountDescription, dlg.CategoryLabels );
                }
            };
            // All known chart types except Table are offered.
            dlg.ShowDialog(measures.ToArray(), ChartHost.KnownCharts.Where(kvp => kvp.Key != ChartType.Table));
        }

        #endregion
    }


}
