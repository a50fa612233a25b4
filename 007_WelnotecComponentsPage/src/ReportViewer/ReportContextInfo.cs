/*
 * Keeps the client-side state of one report view and passes each report operation to
 * SilverServices.ReportViewService, keyed by the server context id held in ReportViewContext. The
 * load, update, refresh and drill methods send the current Configuration and page index to the
 * service, then either replace ReportViewContext with the reply or clear only its
 * ReportViewResult. The many read-only wrappers derive their values from whichever
 * ReportViewContext is current at the time of the read. Most load methods share the IsLoading
 * flag, so a call made while another is running returns without doing anything. None of the load
 * methods raise the events; callers raise them through the internal Fire methods once a load has
 * finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Forms;
using NorbeTix.UI.LocalServices;
using DecisionsFramework;
using DecisionsFramework.Design.Report;
using DecisionsFramework.Design.Report.Calendar;
using DecisionsFramework.Design.Report.Matrix;
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.Utilities;

namespace Welnotec.Components.Page.ReportViewer
{
    public class ReportContextInfo
    {
        /// <summary>
        /// Supplies the page context and the component name and id; it is never null because the
        /// constructor substitutes a new SilverPart.
        /// </summary>
        private readonly SilverPart silverpart; 
        /// <summary>
        /// Pairs of filter name and OutputValue recorded by callers. After each build, update or
        /// refresh, UpdateChangedRuntimeFilters compares them with Configuration.FilterValues and
        /// then empties the list.
        /// </summary>
        private readonly List<DataPair> changedRuntimeFilters = new List<DataPair>();
        
        public ReportContextInfo(SilverPart silverpart)
        {
            // A null silverpart becomes a default SilverPart, so ComponentId and Release can read
            // it without a null check.
            this.silverpart = silverpart ?? new SilverPart();
            
            changedRuntimeFilters = new List<DataPair>();
            // Starts with a context that has no ContextId yet and a configuration carrying the
            // current UI culture name; the first build call supplies the server-side context.
            ReportViewContext = new ReportViewContext
                                {
                                    Configuration = new ReportViewConfiguration
                                    {
                                        CultureName = System.Globalization.CultureInfo.CurrentUICulture.Name,
                                    }
                                };
            
            // FolderId is taken from the page context only when one exists; otherwise it stays
            // unset and is passed on as is to BuildReportViewInfo and BuildMatrixViewInfo.
            if (this.silverpart.Context != null)
            {
                ReportViewContext.FolderId = this.silverpart.Context.FolderId;
            }
        }
        /// <summary>
        /// Builds a new wrapper around the same server context: it takes the source's ContextId,
        /// Configuration and FolderId, but not its ReportId, result, loading state or changed
        /// filters. The SilverPart is a new default one, so ComponentId and the key Release removes
        /// come from that default part rather than from the source.
        /// </summary>
        public ReportContextInfo(ReportContextInfo rci)
        {
            silverpart = new SilverPart();
            changedRuntimeFilters = new List<DataPair>();
            ReportViewContext = new ReportViewContext();
            ReportViewContext.ContextId = rci.ReportViewContext.ContextId;
            ReportViewContext.Configuration = rci.Configuration;
            ReportViewContext.FolderId = rci.FolderId;
        }

        public event EventHandler ReportViewContextLoaded;
        public event EventHandler<BooleanEventArgs> ReportViewContextRefreshed;
        public event EventHandler ReportViewContextDataLoaded;
        public event EventHandler ReportViewContextDataRefreshed;
        public event EventHandler ReportViewContextReleased;

        public Guid ComponentId 
        {
            get { return silverpart.ComponentId; }
        }

        public bool IsLoading { get; set; }
        /// <summary>
        /// Records the timeStamp passed to the most recent UpdateReportViewInfoAsync call that got
        /// past the IsLoading check; it is set before the service call, so it changes even when the
        /// call returns nothing.
        /// </summary>
        internal long timeStamp;
        public string FolderId
        {
            get { return ReportViewContext?.FolderId; }
        }
        public string ReportId 
        {
            get { return ReportViewContext != null? ReportViewContext.ReportId : null; }
            // Like the other setters here, this does nothing while ReportViewContext is null, so
            // the value is silently lost.
            set {
                    if (ReportViewContext != null)
                    {
                        ReportViewContext.ReportId = value;
                    }
            }
        }
        public string ReportName 
        {
            get { return ReportViewContext != null? ReportViewContext.ReportName : null; }
            set {
                    if (ReportViewContext != null)
                    {
                        ReportViewContext.ReportName = value;
                    }
                }
        }
        public string SnapshotName
        {
            // Yields ReportName only for snapshot contexts; the build calls pass this on, so a
            // report that is not a snapshot sends null as its snapshot name.
            get { return (ReportViewContext != null && ReportViewContext.IsSnapshot) ? ReportViewContext.ReportName : null; }
        }
        public bool IsSnapshot 
        {
            get { return ReportViewContext != null? ReportViewContext.IsSnapshot : false; }
            set { if (ReportViewContext != null) ReportViewContext.IsSnapshot = value;}
        }
        public bool IsReportFavorite
        {
            get { return ReportViewContext != null ? ReportViewContext.IsFavorite : false; }
        }
        
        public ReportViewConfiguration Configuration 
        {
            get { return ReportViewContext != null? ReportViewContext.Configuration : null; }
        }
        public string[] RuntimeFilters 
        {
            // The array getters in this class fall back to a new empty array, so callers can
            // enumerate the result without a null check.
            get { return ReportViewContext != null? GetArrayOrDefault(ReportViewContext.RuntimeFilters) : new string[0]; }
        }
        public string[] SharedFilters
        {
            get { return ReportViewContext != null ? GetArrayOrDefault(ReportViewContext.SharedFilters) : new string[0]; }
        }
        public bool HasSettings
        {
            get { return ReportViewContext != null ? ReportViewContext.HasChangesInConfiguration : false ; }
        }

        public ReportColumnInfo[] Columns 
        {
            get { return Configuration != null? GetArrayOrDefault(Configuration.Columns) : new ReportColumnInfo[0]; }
            set { if(Configuration != null) Configuration.Columns = value; }
        }
        public string[] Groups 
        {
            get { return Configuration != null? GetArrayOrDefault(Configuration.Groups) : new string[0]; }
            set { if (Configuration != null) Configuration.Groups = value; }
        }
        public string[] Sorts 
        {
            get { return Configuration != null? GetArrayOrDefault(Configuration.Sorts) : new string[0]; }            
            set { if (Configuration != null) Configuration.Sorts = value; }
        }
        public int? RowsPerPage 
        {
            get { return Configuration != null? Configuration.RowsPerPage : null;}
            set { if (Configuration != null) Configuration.RowsPerPage = value; }
        }
        public bool? CanAddColumns 
        {
            // When there is no Configuration this returns false rather than null, even though the
            // type is nullable; ApplyConfiguration relies on this as its fallback.
            get { return Configuration != null? Configuration.CanAddColumns : false; }
            set { if (Configuration != null) Configuration.CanAddColumns = value; }
        }
        public DataPair[] FilterValues
        {
            get { return Configuration != null? GetArrayOrDefault(Configuration.FilterValues) : new DataPair[0]; }
            set { if (Configuration != null) Configuration.FilterValues = value; }
        }
        public ChartInfo[] UserCharts
        {
            get { return Configuration != null? GetArrayOrDefault(Configuration.UserCharts) : new ChartInfo[0]; }
            set { if (Configuration != null) Configuration.UserCharts = value; }
        }
    
        /// <summary>
        /// Every wrapper property reads through this, so each load that assigns a new context
        /// changes what they all return, Configuration included.
        /// </summary>
        public ReportViewContext ReportViewContext { get; private set; }
        
        public ReportViewResult ReportViewResult
        {
            get { return ReportViewContext != null? ReportViewContext.ReportViewResult : null; }
        }
        public ReportCells ReportCells
        {
            get { return ReportViewResult != null? ReportViewResult.ReportCells : null; }
        }
        /// <summary>
        /// Follows the chain context, result, cells, template and returns null at the first missing
        /// link.
        /// </summary>
        public DecisionsFramework.Design.Report.Matrix.IntersectionTemplate.TableTemplate CellTemplate
        {
            get { return ReportCells != null? ReportCells.Template : null; }
        }
        public ReportTextOutput[] Blurbs
        {
            get { return ReportViewResult != null? GetArrayOrDefault(ReportViewResult.BlurbOutput) : new ReportTextOutput[0]; }
        }
        public ReportCellOutput[] Cells
        {
            get { return ReportCells != null? GetArrayOrDefault(ReportCells.Cells) : new ReportCellOutput[0]; }
        }
        public int RowCount
        {
            get { return ReportViewResult != null? ReportViewResult.RowCount : 0; }
        }
        public ChartInfo[] Charts
        {
            get { return ReportViewContext != null? GetArrayOrDefault(ReportViewContext.Charts) : new ChartInfo[0]; }
        }
        public CalendarItem[] CalendarItems
        {
            get { return ReportViewContext != null? GetArrayOrDefault(ReportViewContext.CalendarItems) : new CalendarItem[0];}
        }

        public bool IsSourceSetInContext { get; set; }
        public bool UsePageContextParameters { get; set; }
        public List<DataPair> ChangedRuntimeFilters 
        { 
            get { return changedRuntimeFilters; }
        }

		/// <summary>
		/// Merges a saved or incoming configuration into the current one. Columns are matched on
		/// FieldName together with Title, and the other listed settings are overwritten;
		/// RowsPerPage and FilterValues are left unchanged.
		/// </summary>
		public void ApplyConfiguration(ReportViewConfiguration configuration)
		{
			if (ReportViewContext == null)
				return;

			if (ReportViewContext.Configuration == null)
				return;

			// Columns  - Merge existing columns with the columns from the configuration.
			if (configuration != null && configuration.Columns != null)
			{
				// Example: current columns [A width 100, B width 80] and incoming [B width 50, C].
				// The result is [the existing B object with width 50, C]. A is dropped, and the
				// order follows the incoming configuration.
				var currentColumns = ReportViewContext.Configuration.Columns ?? new ReportColumnInfo[] { };
				var mergedColumns = new List<ReportColumnInfo>();

				// First create a column with an order that matches the property-order.
				foreach (var columnInfo in configuration.Columns)
				{
					// Find the current column.
					var column = currentColumns.FirstOrDefault(c => c.FieldName == columnInfo.FieldName &&
																	c.Title == columnInfo.Title);
					// An existing column instance is kept when one matches, so any of its
					// properties not copied below survive the merge.
					if (column == null)
						mergedColumns.Add(columnInfo);
					else
						mergedColumns.Add(column);
				}

				// Then update the other properties on the column.
				foreach (var columnInfo in configuration.Columns)
				{
					// When the incoming list has two columns with the same FieldName and Title,
					// both lookups land on the first merged entry, and its Width and FilterText
					// end up with the values of the later duplicate.
					var column = mergedColumns.FirstOrDefault(c => c.FieldName == columnInfo.FieldName &&
																	c.Title == columnInfo.Title);
					if (column == null)
					{
						mergedColumns.Add(column);
						continue;
					}

					// Only Width and FilterText are taken from the incoming column; other
					// properties of a reused existing column are kept.
					column.Width = columnInfo.Width;
					column.FilterText = columnInfo.FilterText;
				}

				ReportViewContext.Configuration.Columns = mergedColumns.ToArray();
			}
			else
			{
				// A null configuration, or one with no columns, clears the column list to an empty
				// array rather than null.
				ReportViewContext.Configuration.Columns = new ReportColumnInfo[0];
			}

			// Groups
			ReportViewContext.Configuration.Groups = configuration != null ? configuration.Groups : null;

			// Sorts
			ReportViewContext.Configuration.Sorts = configuration != null ? configuration.Sorts : null;

			// Text filter
			ReportViewContext.Configuration.TextFilter = configuration != null ? configuration.TextFilter : null;

			// Can add columns
			ReportViewContext.Configuration.CanAddColumns = configuration != null && configuration.CanAddColumns.HasValue
																? configuration.CanAddColumns
																: this.CanAddColumns;

			// User-created Charts
			ReportViewContext.Configuration.UserCharts = configuration != null ? configuration.UserCharts : null;

			// Widths
			ReportViewContext.Configuration.PreviewWidth = configuration != null ? configuration.PreviewWidth : null;
			// With a null configuration these layout values are cleared to null, while Timestamp
			// below keeps its current value.
			ReportViewContext.Configuration.PreviewHeight = configuration != null ? configuration.PreviewHeight : null;
			ReportViewContext.Configuration.ActionHeight = configuration != null ? configuration.ActionHeight : null;

			// Timestamp
			ReportViewContext.Configuration.Timestamp = configuration != null ? configuration.Timestamp : ReportViewContext.Configuration.Timestamp;
		}

        /// <summary>
        /// Clears columns, grouping, sorting, text filter, user charts and layout sizes.
        /// CanAddColumns, RowsPerPage, FilterValues and Timestamp are kept.
        /// ReportViewContext.Configuration must be non-null, because only ReportViewContext is
        /// checked.
        /// </summary>
        public void ResetConfiguration()
		{
			if (ReportViewContext == null)
				return;

			ReportViewContext.Configuration.Columns = new ReportColumnInfo[0];
			ReportViewContext.Configuration.Groups = null;
			ReportViewContext.Configuration.Sorts = null;
			ReportViewContext.Configuration.TextFilter = null;
			ReportViewContext.Configuration.UserCharts = null;
			ReportViewContext.Configuration.PreviewWidth = null;
			ReportViewContext.Configuration.PreviewHeight = null;
			ReportViewContext.Configuration.ActionHeight = null;
		}


        /// <summary>
        /// Builds the full view for pageIndex from ReportId, FolderId, the current ContextId, the
        /// snapshot name and the Configuration. ReportViewContext must be non-null, because its
        /// ContextId is read for the call.
        /// </summary>
        public void LoadReportViewInfoAsync(int pageIndex, ReportTextOutputType textOutputType = ReportTextOutputType.HTML)
        {
            // Reentrancy guard shared with the other load methods; a call made during a load is
            // dropped, not queued.
            if (IsLoading)
                return;
            IsLoading = true;

            try
            {
                ReportViewContext ctx = null;
                // Without a ReportId no service call is made, so ctx stays null and the branch
                // below only clears the result.
                if (ReportId != null)
                {
                    ctx = SilverServices.ReportViewService.BuildReportViewInfo(NorbeTix.UI.SilverServices.Context, ReportId, FolderId,
                                                                ReportViewContext.ContextId,
                                                                SnapshotName, Configuration, pageIndex, textOutputType);
                }                    
                // A null reply keeps the old context and configuration but removes the result, so
                // Cells, Blurbs and RowCount fall back to their empty values.
                if(ctx != null)
                    ReportViewContext = ctx;
                else
                    ReportViewContext.ReportViewResult = null;

                // Runs against the Configuration of the context just assigned, so the filter
                // comparison uses the values the server returned.
                UpdateChangedRuntimeFilters();
            }
            finally
            {
                // Resetting in finally keeps a service exception from leaving IsLoading stuck at
                // true and blocking every later load.
                IsLoading = false;
            }
        }

        /// <summary>
        /// Matrix counterpart of LoadReportViewInfoAsync, without page index or output type; it
        /// does not reconcile ChangedRuntimeFilters.
        /// </summary>
        public void LoadMatrixViewInfoAsync()
        {
            if (IsLoading)
                return;
            IsLoading = true;
            try
            {
                ReportViewContext ctx = null;
                if (ReportId != null)
                {
                    ctx = SilverServices.ReportViewService.BuildMatrixViewInfo(NorbeTix.UI.SilverServices.Context, ReportId, FolderId,
                                                                ReportViewContext.ContextId,
                                                                SnapshotName, Configuration);
                }

                if (ctx != null)
                    ReportViewContext = ctx;
                else
                    ReportViewContext.ReportViewResult = null;
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Re-queries an existing server context with the current Configuration. It does nothing
        /// useful until a build has set ContextId, because a null ContextId only clears the result.
        /// </summary>
        public void UpdateReportViewInfoAsync(int pageIndex, long timeStamp, ReportTextOutputType textOutputType = ReportTextOutputType.HTML)
        {
            if (IsLoading)
                return;
            IsLoading = true;
            this.timeStamp = timeStamp;

            try
            {
                ReportViewContext ctx = null;
                if (ReportViewContext.ContextId != null)
                {
                    ctx = SilverServices.ReportViewService.UpdateReportViewInfo(NorbeTix.UI.SilverServices.Context, ReportViewContext.ContextId, Configuration, pageIndex, textOutputType);
                }
                if (ctx != null)
                    ReportViewContext = ctx;
                else
                    ReportViewContext.ReportViewResult = null;

                UpdateChangedRuntimeFilters();
            }
            finally
            {
                IsLoading = false;
            }
        }
        

        /// <summary>
        /// Fetches one page of data for the existing context and replaces only ReportViewResult, so
        /// the configuration and the other context fields stay as they are.
        /// </summary>
        public void LoadReportDataAsync(int pageIndex, ReportTextOutputType textOutputType = ReportTextOutputType.HTML)
        {
            if (IsLoading)
                return;
            IsLoading = true;

            try
            {
                if (ReportViewContext.ContextId != null)
                {
                    ReportViewContext.ReportViewResult = SilverServices.ReportViewService.LoadReportData(NorbeTix.UI.SilverServices.Context, ReportViewContext.ContextId, pageIndex, textOutputType);
                }
            }
            finally
            {
                IsLoading = false;
            }
        }
        

        /// <summary>
        /// The reply replaces the whole ReportViewContext directly, without the null fallback of
        /// the build methods; a null reply leaves ReportViewContext null, after which the wrapper
        /// getters return their defaults.
        /// </summary>
        public void LoadReportIntersectionDataAsync(IntersectionData intersection, bool useMatrix, int pageIndex, ReportTextOutputType textOutputType = ReportTextOutputType.HTML)
        {
            if (IsLoading)
                return;
            IsLoading = true;
            try
            {
                if (ReportViewContext.ContextId != null)
                {
                    ReportViewContext =
                        SilverServices.ReportViewService.LoadReportIntersectionData(NorbeTix.UI.SilverServices.Context, 
                                                                     ReportViewContext.ContextId, pageIndex, textOutputType, 
                                                                     intersection, useMatrix);
                }
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Same replacement rule as the intersection load: the whole context is taken from the
        /// reply for the given tile.
        /// </summary>
        public void LoadReportTileDataAsync(string tileId, string tileName, int pageIndex, ReportTextOutputType textOutputType = ReportTextOutputType.HTML)
        {
            if (IsLoading)
                return;
            IsLoading = true;
            try
            {
                if (ReportViewContext.ContextId != null)
                {
                    ReportViewContext =
                        SilverServices.ReportViewService.LoadReportTileData(NorbeTix.UI.SilverServices.Context,
                                                             ReportViewContext.ContextId, pageIndex, textOutputType,
                                                             tileId, tileName);
                }
            }
            finally
            {
                IsLoading = false;
            }
        }
        
        /// <summary>
        /// The only guarded method that reports whether it ran: it returns false when another load
        /// holds IsLoading, and true otherwise, even if no service call was made.
        /// </summary>
        public bool RefreshReportDataAsync(int pageIndex, ReportTextOutputType textOutputType = ReportTextOutputType.HTML)
        {
            if (IsLoading)
                return false;
            IsLoading = true;

            try
            {
                ReportViewContext ctx = null;
                if (ReportViewContext.ContextId != null)
                {
                    ctx = SilverServices.ReportViewService.RefreshReportData(NorbeTix.UI.SilverServices.Context, ReportViewContext.ContextId, Configuration, pageIndex, textOutputType);
                }
                if (ctx != null)
                    ReportViewContext = ctx;
                else
                    ReportViewContext.ReportViewResult = null;

                UpdateChangedRuntimeFilters();
            }
            finally
            {
                IsLoading = false;
            }
            return true;
        }
        /// <summary>
        /// Unguarded query: the result is returned to the caller and not stored in
        /// ReportViewContext, so the wrapper properties do not change.
        /// </summary>
        public ReportViewResult GetReportViewMatrixIntersectionData(IntersectionData intersection) 
        {
            ReportViewResult context = null;
            context = SilverServices.ReportViewService.GetReportViewMatrixIntersectionData(NorbeTix.UI.SilverServices.Context, ReportViewContext.ContextId, intersection);
            return context;
        }
        public ReportViewResult GetReportViewAggregationIntersectionData(IntersectionData intersection)
        {
            ReportViewResult context = null;
            context = SilverServices.ReportViewService.GetReportViewAggregationIntersectionData(NorbeTix.UI.SilverServices.Context, ReportViewContext.ContextId, intersection);
            return context;
        }

        public ReportViewResult GetTileData(string tileId, string tileName)
        {
            ReportViewResult context = null;
            context = SilverServices.ReportViewService.GetTileData(NorbeTix.UI.SilverServices.Context, ReportViewContext.ContextId, tileId, tileName);
            return context;
        }


        /// <summary>
        /// Drills the calendar to the dateStart to dateEnd range and replaces the whole context
        /// with the reply, without a null fallback.
        /// </summary>
        public void LoadReportCalendarDataAsync(DateTime dateStart, DateTime dateEnd, ReportTextOutputType textOutputType = ReportTextOutputType.HTML)
        {
            if (IsLoading)
                return;
            IsLoading = true;
            try
            {
                if (ReportViewContext.ContextId != null)
                {
                    ReportViewContext =
                        SilverServices.ReportViewService.DrillCalendar(NorbeTix.UI.SilverServices.Context, ReportViewContext.ContextId, dateStart, dateEnd, textOutputType);
                }
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Has no IsLoading guard. CanEditReport becomes false when there is no ContextId or the
        /// service returns null, so access defaults to denied.
        /// </summary>
        public void RefreshUserAccess()
        {
            ReportViewInfo viewInfo = null;
            if (ReportViewContext.ContextId != null)
            {
                viewInfo = SilverServices.ReportViewService.UpdateReportViewContextUserAccess(NorbeTix.UI.SilverServices.Context, ReportViewContext.ContextId);
            }
            ReportViewContext.CanEditReport = viewInfo != null? viewInfo.CanEditReport : false;
        }
        /// <summary>
        /// Returns the string the service gives back for the new column; the column list itself is
        /// not reloaded here, so a later load is needed to see the change.
        /// </summary>
        public string GetAddColumnEditContextIdAsync(string fieldName, bool isCalculatedColumn)
        {
            return SilverServices.ReportViewService.AddColumn(NorbeTix.UI.SilverServices.Context, ReportViewContext.ContextId, fieldName, isCalculatedColumn);
        }
        public string GetEditColumnContextIdAsync(string columnId)
        {
            return SilverServices.ReportViewService.EditColumn(NorbeTix.UI.SilverServices.Context, ReportViewContext.ContextId, columnId);
        }
        public void DeleteReportColumnAsync(string columnId)
        {
            SilverServices.ReportViewService.DeleteColumn(NorbeTix.UI.SilverServices.Context, ReportViewContext.ContextId, columnId);
        }        
        /// <summary>
        /// Sends the current Configuration of the context to SaveReport.
        /// </summary>
        public void SaveReportDefinition(ReportViewConfiguration configuration)
        {
            SilverServices.ReportViewService.SaveReport(NorbeTix.UI.SilverServices.Context, ReportViewContext.ContextId, Configuration);
        }
        /// <summary>
        /// The context returned for the saved copy is handed to the caller; this instance keeps its
        /// current context.
        /// </summary>
        public ReportViewContext SaveAsReportDefinition(string name, bool shared)
        {
            return SilverServices.ReportViewService.SaveReportAs(NorbeTix.UI.SilverServices.Context, ReportViewContext.ContextId, name, Configuration, shared);
        }
        public void RunRowFlowHandler(String flowId, ReportRow row)
        {
            SilverServices.ReportViewService.RunSelectedRowFlowHandler(NorbeTix.UI.SilverServices.Context, ReportViewContext.ContextId, flowId, row);
        }
        public void RunRowFlowHandler(String flowId, int rowId)
        {
            SilverServices.ReportViewService.RunRowFlowHandler(NorbeTix.UI.SilverServices.Context, ReportViewContext.ContextId, flowId, rowId);
        }
        public DecisionsFramework.Design.Flow.Service.Execution.FlowExecutionStateInstruction RunReportFlowLink(string flowId, int rowId, bool showUI)
        {
            return SilverServices.ReportViewService.RunReportFlowLink(NorbeTix.UI.SilverServices.Context, ReportViewContext.ContextId, flowId, rowId, showUI);
        }

        /// <summary>
        /// Asks the service to drop unsaved changes but does not reload ReportViewContext, so local
        /// state stays as it was until a later load.
        /// </summary>
        public void DiscardChangesAsync()
        {
            if (IsLoading)
                return;
            IsLoading = true;
            try
            {
                SilverServices.ReportViewService.DiscardChanges(NorbeTix.UI.SilverServices.Context, ReportViewContext.ContextId);
            }
            finally
            {
                IsLoading = false;
            }
        }
        
        /// <summary>
        /// Removes this component's entry from the page context data, schedules the release of the
        /// server context, then raises ReportViewContextReleased.
        /// </summary>
        public void Release()
        {
            DecisionsFramework.SL.PageContext pageContext = silverpart.Context;
            if (pageContext != null)
            {
                // The key is the component name and id joined by a single space; Release removes
                // only the entry stored under exactly this key.
                var contextKeyName = string.Format("{0} {1}", silverpart.ComponentName, silverpart.ComponentId);
                if (pageContext.Data.ContainsKey(contextKeyName))
                {
                    pageContext.Data.Remove(contextKeyName);
                }
            }

            if (ReportViewContext != null &&
                ReportViewContext.ContextId != null) 
            {
                // The release runs on the reporting thread pool and the lambda reads
                // ReportViewContext.ContextId when it executes, not when it is queued; the
                // Released event below is raised without waiting for it.
                LocalServicesHelper.ReportingThreadPool.RunAsync(() => NorbeTix.UI.SilverServices.ReportViewService.ReleaseReportContext(NorbeTix.UI.SilverServices.Context, ReportViewContext.ContextId), null);
            }

            FireReportViewContextReleased();
        }


        /// <summary>
        /// Keeps only the recorded filters whose current value still differs. Example: FilterValues
        /// {A=1, B=2, C=3} and changed {A=1, B=5} give {B=2}: A is equal, B differs, and C, which
        /// is not in the list, is dropped. The list is then cleared.
        /// </summary>
        private void UpdateChangedRuntimeFilters()
        {
            try
            {
                if (changedRuntimeFilters.Count > 0 )
                {
                    // With no filter values nothing is rewritten, but the list is still cleared.
                    if (ArrayUtilities.IsNotEmpty(Configuration.FilterValues))
                    {
                        var filtersToKeep = new List<DataPair>();
                        DataPair currentFilter;
                        foreach (var dp in changedRuntimeFilters)
                        {
                            currentFilter = Configuration.FilterValues.FirstOrDefault(item => item.Name == dp.Name);
                            if (currentFilter != null)
                            {
                                var notEquals = true;
                                // CompareTo is used when the current value supports it; otherwise
                                // Object.Equals decides. For example, a current value of 5 against
                                // a recorded 5 counts as equal, so that filter is dropped.
                                if(currentFilter.OutputValue is IComparable)
                                {
                                    notEquals = !(0 == ((IComparable)currentFilter.OutputValue).CompareTo(dp.OutputValue));
                                }
                                else
                                {
                                    notEquals = !(Object.Equals(currentFilter.OutputValue, dp.OutputValue)); 
                                }
                                if (notEquals)
                                {
                                    filtersToKeep.Add(currentFilter);
                                }
                            }
                        }
                        // The rebuilt array contains only filters that appear in
                        // changedRuntimeFilters, so any filter value not recorded there is
                        // removed.
                        Configuration.FilterValues = filtersToKeep.ToArray();
                    }
                    changedRuntimeFilters.Clear();
                }
            }
            catch { }
        }   

        internal void FireReportViewContextLoaded()
        {
            if (ReportViewContextLoaded != null)
                ReportViewContextLoaded(this, EventArgs.Empty);
        }
        internal void FireReportViewContextRefreshed(bool fullRefresh = false)
        {
            if (ReportViewContextRefreshed != null)
                ReportViewContextRefreshed(this, new BooleanEventArgs(fullRefresh));
        }
        internal void FireReportViewContextDataLoaded()
        {
            if (ReportViewContextDataLoaded != null)
                ReportViewContextDataLoaded(this, EventArgs.Empty);
        }
        internal void FireReportViewContextDataRefreshed()
        {
            if (ReportViewContextDataRefreshed != null)
                ReportViewContextDataRefreshed(this, EventArgs.Empty);
        }
        internal void FireReportViewContextReleased()
        {
            if (ReportViewContextReleased != null)
                ReportViewContextReleased(this, EventArgs.Empty);
        }

        /// <summary>
        /// The DebuggerStepThrough attribute makes the debugger skip over this helper when stepping
        /// in.
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough]
        private T[] GetArrayOrDefault<T>(T[] source)
        {
            // Returns the source array when ArrayUtilities.IsNotEmpty accepts it and a new
            // zero-length array otherwise; the array getters above rely on this to hand out arrays
            // rather than null.
            return ArrayUtilities.IsNotEmpty(source) ? source: new T[0];
        }
    }
}
