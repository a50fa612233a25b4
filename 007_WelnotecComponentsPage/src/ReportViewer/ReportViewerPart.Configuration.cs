/*
 * Turns the report viewer's live state into a stored report configuration, turns column
 * descriptors into report column definitions, builds the keys that viewer and grid settings are
 * stored under, and switches between the report views. The view methods share two markers: the
 * currentView field and reportViewerContext.CurrentView. Each one checks the context value first
 * and sets it last, so data loads only when the view really changes. The many visibility
 * properties work out each toolbar button from an option mode and the state held in
 * reportContextInfo. UpdateDesignTimeReportInfo moves between the UI thread and a worker thread to
 * look up the default report's name in the designer.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using DecisionsFramework.Design.Report.DbCalculation;
using Welnotec.Controls.ReportDesigner;
using System.Windows.Controls;
using System.Windows;
using NorbeTix.UI.Controls.DataGrid;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using NorbeTix.UI.Utilities;
using NorbeTix.UI.Core.FormDesignerModel;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.Design.Flow.Mapping;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Providers;
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.Design.ConfigurationStorage;
using NorbeTix.UI;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Services.ReportingService;
using DecisionsFramework.SL;
using DecisionsFramework.Design.Page;
using DecisionsFramework.Design.Report.Service;
using DecisionsFramework.ServiceLayer.Utilities;
using System.Windows.Media;
using static NorbeTix.UI.SilverServices;
using DecisionsFramework.Design.ConfigurationStorage.Category;
using Welnotec.Controls.Actions.Interfaces;
using DecisionsFramework.ServiceLayer.Actions;
using Welnotec.Controls.Actions;
using C1.Silverlight;
using System.Windows.Controls.Primitives;
using Welnotec.Controls;
using System.Windows.Threading;
using DecisionsFramework.Design.Report.Tiles;
using System.Linq.Expressions;
using ImageTools;
using Welnotec.Components.Page.ReportViewer;
using System.Windows.Browser;
using C1.Silverlight.RichTextBox.Documents;
using System.ComponentModel.DataAnnotations;
using DecisionsFramework;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.Utilities;
using DecisionsFramework.Design.ApplicationState;
using NorbeTix.UI.Export;
using NorbeTix.UI.Core;
using DecisionsFramework.Design;
#endregion

namespace Welnotec.Components.Page.ReportViewer
{
	public partial class ReportViewerPart : IBeforeWrite, IWritable, IPrintExport, IElementLinkProvider, IRunFlowHandler, IProvider<IRunFlowHandler>, IReadComplete, IReportSourceProvider, IConfigurableComponent
	{

		#region Methods

		#region ReportViewer Config
		/// <summary>
		/// Copies the grid's current layout and the toolbar state into reportContextInfo so it can
		/// be saved. Columns, Groups and Sorts are captured only while the Data view is shown. The
		/// Configuration block runs in every view.
		/// </summary>
		public void UpdateContextConfiguration()
		{
			// In other views the grid layout is not captured, so Columns, Groups and Sorts keep
			// whatever values they held before.
			if (reportViewerContext.CurrentView == Views.Data)
			{
				List<ReportColumnInfo> reportColumns = new List<ReportColumnInfo>();

				// Ordering by DisplayIndex stores the order the user sees, not the collection
				// order. For example, a column that is third in Columns but dragged to display
				// position 0 is saved first.
				foreach(DataGridColumn col in grid.Columns.OrderBy(col => col.DisplayIndex))
				{
					// SelectorColumn instances are skipped, so they never appear among the saved
					// columns.
					if (col is SelectorColumn)
						continue;

					// Width keeps only the numeric Value of the column's width. Sort mode and
					// filter text are read back from the grid for this column.
					ReportColumnInfo reportColumnConfiguration = new ReportColumnInfo
					{
						Title = col.Header.ToString(),
						FieldName = col.GetPathFromBinding(),
						Width = col.Width.Value,
						SortingOrder = grid.GetColumnSortMode(col),
						FilterText = grid.GetColumnFilterText(col)
					};

					// FullTypeName is set only for ReportColumn and ReportCustomColumn. Any other
					// column type leaves it at the object's default.
					if (col is ReportColumn)
						reportColumnConfiguration.FullTypeName = ((ReportColumn)col).FullTypeName;
					else if (col is ReportCustomColumn)
						reportColumnConfiguration.FullTypeName = ((ReportCustomColumn)col).FullTypeName;

					reportColumns.Add(reportColumnConfiguration);
				}
				
				// The whole Columns array is replaced rather than merged, so a column removed from
				// the grid also drops out of the saved configuration.
				reportContextInfo.Columns = reportColumns.ToArray();
				reportContextInfo.Groups = grid.GroupByColumns;
				reportContextInfo.Sorts = grid.SortByColumns;
			}
			
			// When Configuration is null, none of these settings are recorded.
			if (reportContextInfo.Configuration != null)
			{
				reportContextInfo.Configuration.ComponentId = settingsIdPart;
				reportContextInfo.Configuration.PageId = PageId;
				// Grid settings are saved in every mode except No. The any-folder flag is set only
				// for CurrentView, whose keys in GetReportSettingsId leave out the folder.
				reportContextInfo.Configuration.SaveGridSettings = SaveGridSettingsMode != SettingsSaveMode.No;
				reportContextInfo.Configuration.SaveGridSettingsForAnyFolder = SaveGridSettingsMode == SettingsSaveMode.CurrentView;
				// Empty search text is stored as null, so no text filter is recorded.
				reportContextInfo.Configuration.TextFilter = string.IsNullOrEmpty(incrementalSearch.Text) ? null : incrementalSearch.Text;


				// A preview size is stored only when it differs from the grid default. Null stands
				// for "use the default", so the default value itself is never written into the
				// configuration.
				if (grid.PreviewWidth != grid.DefaultPreviewWidth)
					reportContextInfo.Configuration.PreviewWidth = grid.PreviewWidth;
				else
					reportContextInfo.Configuration.PreviewWidth = null;

				// Same rule as the preview width: null when the height equals the default.
				if (grid.PreviewHeight != grid.DefaultPreviewHeight)
					reportContextInfo.Configuration.PreviewHeight = grid.PreviewHeight;
				else
					reportContextInfo.Configuration.PreviewHeight = null;

                // Same rule again: the action height is stored only when it differs from the
                // default.
                if(grid.ActionHeight != grid.DefaultActionHeight)
                    reportContextInfo.Configuration.ActionHeight = grid.ActionHeight;
                else
                    reportContextInfo.Configuration.ActionHeight = null;
				
			}
		}

		/// <summary>
		/// This is an iterator, so nothing runs until the result is enumerated. Each descriptor is
		/// converted with BuildReportColumnInfo, then given its subtotal expressions and formats
		/// and a column type. Enumeration can write to the input too, because a missing Header on a
		/// calculation column gets assigned.
		/// </summary>
		private static IEnumerable<ReportColumnInfo> GetColumns(IEnumerable<DataGridColumnInfo> columns)
		{

			foreach (DataGridColumnInfo col in columns)
			{
				ReportColumnInfo reportColumnInfo = BuildReportColumnInfo(col);
				reportColumnInfo.GroupPostSubtotalExpression = col.GroupPostSubtotalExpression;
				reportColumnInfo.GroupPreSubtotalExpression = col.GroupPreSubtotalExpression;
				reportColumnInfo.SubtotalExpression = col.SubtotalExpression;

				reportColumnInfo.GroupPreSubtotalFormat = col.GroupPreSubtotalFormat;
				reportColumnInfo.GroupPostSubtotalFormat = col.GroupPostSubtotalFormat;
				reportColumnInfo.SubtotalFormat = col.SubtotalFormat;

				reportColumnInfo.IsSumColumn = col.IsSumColumn;
				reportColumnInfo.IsDbSummary = col.IsDbSummary;
				reportColumnInfo.UsePreviousReportDataExpression = col.UsePreviousReportDataExpression;
				reportColumnInfo.ColorCodingConditions = col.ColorCodingConditions;

				// The first flag that is set wins, in this order. A column flagged both
				// IsSumColumn and IsCountColumn becomes SubTotalColumn. With no flag set,
				// ColumnType keeps whatever the new object started with.
				if (col.IsIntersectColumn)
					reportColumnInfo.ColumnType = ColumnType.IntersectionPercent;
				else if (col.IsSumColumn)
					reportColumnInfo.ColumnType = ColumnType.SubTotalColumn;
				else if (col.IsAverageColumn)
					reportColumnInfo.ColumnType = ColumnType.AverageColumn;
				else if (col.IsMaxColumn)
					reportColumnInfo.ColumnType = ColumnType.MaxColumn;
				else if (col.IsMinColumn)
					reportColumnInfo.ColumnType = ColumnType.MinColumn;
				else if (col.IsCountColumn)
					reportColumnInfo.ColumnType = ColumnType.CountColumn;
				else if (col.IsStdDevColumn)
					reportColumnInfo.ColumnType = ColumnType.StdDev;
				else if (col.IsCorrelationColumn)
					reportColumnInfo.ColumnType = ColumnType.Correlation;
                else if(col.IsAppendStringColumn)
                    reportColumnInfo.ColumnType = ColumnType.AppendStringColumn;
                
                // Calculation and DB-calculation columns can override the ColumnType picked above.
                if (col.ColumnType == DataGridColumnInfo.DataGridColumnInfoType.Calculation || col.IsDbCalculation)
				{
					ReportColumnInfo[] cols;
					// A header is built from Title and ToolTip only when none exists. This changes
					// the descriptor that was passed in.
					if (col.Header == null)
						col.Header = NorbeTix.UI.Utilities.ToolTipMode.CreateLabelHeader(col.Title, col.ToolTip);
                    
                    // Post-summary columns become DerivativeColumn. Their sources are the
                    // intersecting selected items only when the column is also a sum column;
                    // otherwise the sources are an empty array, never null.
                    if (col.IsPostSummaryColumn)
                    {
                        if (col.IsSumColumn)
							cols = col.IntersectingSelectedItems.Select(c => BuildReportColumnInfo(c)).ToArray();
						else
							cols = new ReportColumnInfo[]{};

						reportColumnInfo.ColumnType = ColumnType.DerivativeColumn;
						reportColumnInfo.DerivativeSourceColumns = cols;
						
					}

                    // This check comes after the post-summary one, so a column that is both ends
                    // up as DBCalculation, with DbCalculationColumns as its sources.
                    if (col.IsDbCalculation)
                    {
                        // Source columns go through BuildReportColumnInfo only. They carry
                        // display, format and sort fields, but no subtotal expressions and no
                        // column type.
                        cols = col.DbCalculationColumns.Select(c => BuildReportColumnInfo(c)).ToArray();
						reportColumnInfo.ColumnType = ColumnType.DBCalculation;
						reportColumnInfo.DerivativeSourceColumns = cols;
					}
                }
				reportColumnInfo.EditorExpression = col.EditorExpression;

				yield return reportColumnInfo;
			}
		}

		/// <summary>
		/// Copies the display, permission and format fields. The nullable ListSortDirection maps to
		/// the framework SortOrder: null gives None, Ascending gives Ascending, and any other value
		/// gives Descending.
		/// </summary>
		private static ReportColumnInfo BuildReportColumnInfo(DataGridColumnInfo columnInfo)
		{
			ReportColumnInfo reportColumnInfo = new ReportColumnInfo
			{
				Title = columnInfo.Title,
				FieldName = columnInfo.BindingPath,
				AllowGroup = columnInfo.CanUserGroup,
				AllowSort = columnInfo.CanUserSort,
				AllowFilter = columnInfo.CanUserFilter,
				Width = columnInfo.Width,
				SortingOrder = columnInfo.SortOrder == null ? DecisionsFramework.Design.Report.SortOrder.None : columnInfo.SortOrder == System.ComponentModel.ListSortDirection.Ascending ? DecisionsFramework.Design.Report.SortOrder.Ascending : DecisionsFramework.Design.Report.SortOrder.Descending,
				IsHidden = columnInfo.IsHidden,
				IsVisible = columnInfo.IsVisible,
				Wrapping = columnInfo.Wrapping,
				FullTypeName = columnInfo.FullTypeName,
				DateTimeFormat = columnInfo.DateTimeFormat,
				NumberFormat = columnInfo.NumberFormat,
				StringFormat = columnInfo.StringFormat,
				Alignment = columnInfo.Alignment
			};
			
			return reportColumnInfo;
		}

		/// <summary>
		/// The mode is read from SaveSelectedReportMode, not from the grid settings mode. For
		/// example, folder F, page P and component C give "F.P.C.settings" in CurrentFolder mode
		/// and "P.C.settings" in CurrentView mode.
		/// </summary>
		private string GetViewerSettingsId()
		{
			string result = string.Empty;
			// The key holds the folder only in CurrentFolder mode, so CurrentView shares
			// one key across folders. Any other mode returns an empty string. With no Context, the
			// placeholders "unknown_folder" and "unknown_page" are used, so every context-less
			// viewer with the same ComponentId shares one key.
			if (SaveSelectedReportMode == SettingsSaveMode.CurrentFolder)
			{
				result = string.Format("{0}.{1}.{2}.settings", Context != null ? Context.FolderId : "unknown_folder", Context != null ? Context.PageId : "unknown_page", this.ComponentId);
			}
			else if (SaveSelectedReportMode == SettingsSaveMode.CurrentView)
			{
				result = string.Format("{0}.{1}.settings", Context != null ? Context.PageId : "unknown_page", this.ComponentId);
			}
			return result;
		}

		/// <summary>
		/// This key is per report and uses settingsIdPart, not ComponentId, so several reports
		/// shown by one viewer keep separate grid settings. The mode is passed in so callers can
		/// build either form of the key. For example, in CurrentView mode, page P, part S and
		/// report R give "P.S.R".
		/// </summary>
		private string GetReportSettingsId(SettingsSaveMode mode)
		{
			string result = string.Empty;
			if (mode == SettingsSaveMode.CurrentFolder)
			{
				// Folder form of the key: folder F, page P, part S and report R give "F.P.S.R".
				result = string.Format("{0}.{1}.{2}.{3}", Context != null ? Context.FolderId : "unknown_folder", Context != null ? Context.PageId : "unknown_page", this.settingsIdPart, reportContextInfo.ReportId);
			}
			else if (mode == SettingsSaveMode.CurrentView)
			{
				result = string.Format("{0}.{1}.{2}", Context != null ? Context.PageId : "unknown_page", this.settingsIdPart, reportContextInfo.ReportId);
			}
			return result;
		}

		#endregion

		#region View Related Methods

		/// <summary>
		/// Switches to the given view, as the view buttons and the view menu do.
		/// </summary>
		internal void DisplayView(Views view)
		{
			// Any value that matches no case, such as a combination of view flags, switches
			// nothing, but the tabs may still be refreshed below.
			switch (view)
			{
				case Views.Data: DisplayDataView(); break;
				case Views.Matrix: DisplayMatrixView(); break;
				case Views.Blurb: DisplayBlurbView(); break;
				case Views.Text: DisplayTextView(); break;
				case Views.Cells: DisplayCellsView(); break;
				case Views.Tiles: DisplayTilesView(); break;
				case Views.Calendar: DisplayCalendarView(); break;
				case Views.Charts: DisplayChartView(); break;
			}
			// The view's tab is selected now; the data loads of most views don't select it.
			if (reportContextInfo?.ReportViewContext != null)
				UpdateTabsVisibility();
		}

		/// <summary>
		/// The current view is compared before CurrentView is assigned. Picking the view already
		/// shown therefore only refreshes the pager and search box and does not reload any data.
		/// </summary>
		private void DisplayDataView()
		{
			if (incrementalSearch != null)
				incrementalSearch.Visibility = IsFilterButtonVisible;
			// The pager refresh runs even when the view does not change.
			dataPager.Refresh();
			if (reportViewerContext.CurrentView != Views.Data)
			{
				// The currentView field is set before the load starts.
				// reportViewerContext.CurrentView is set only after the load call returns.
				currentView = Views.Data;
				// If you are in drilldown mode then load drilldown data instead of default report data
				if (isInDrillDownMode)
					LoadReportIntersectionData(ReportContextInfo.ReportViewContext.PageIndex, ReportTextOutputType.HTML);
				else
					ReloadData(false);
			}
			reportViewerContext.CurrentView = Views.Data;
		}

		/// <summary>
		/// The search box is hidden in the Matrix view. Switching into the view loads the matrix
		/// asynchronously. Choosing it again re-shows the MatrixOutput already cached in
		/// ReportViewContext.
		/// </summary>
		private void DisplayMatrixView()
		{
			if (incrementalSearch != null)
				incrementalSearch.Visibility = System.Windows.Visibility.Collapsed;
			if (reportViewerContext.CurrentView != Views.Matrix)
			{
				currentView = Views.Matrix;
				LoadMatrixOutputAsync();
			}
			else
			{
				matrixOutputHost.MatrixSource = ReportContextInfo.ReportViewContext.MatrixOutput;
				matrixOutputHost.ShowMatrixOutput();
			}
			reportViewerContext.CurrentView = Views.Matrix;
		}

		/// <summary>
		/// Same pattern as the Data view. In drill-down mode the output type is Blurb. Otherwise
		/// the current page is loaded with LoadReportData, where the Data view calls ReloadData
		/// instead.
		/// </summary>
		private void DisplayBlurbView()
		{
			if (incrementalSearch != null)
				incrementalSearch.Visibility = IsFilterButtonVisible;
			dataPager.Refresh();
			if (reportViewerContext.CurrentView != Views.Blurb)
			{
				currentView = Views.Blurb;

				if (isInDrillDownMode)
					LoadReportIntersectionData(ReportContextInfo.ReportViewContext.PageIndex, ReportTextOutputType.Blurb);
				else
					LoadReportData(ReportContextInfo.ReportViewContext.PageIndex);
			}
			reportViewerContext.CurrentView = Views.Blurb;
		}

		/// <summary>
		/// Same pattern as the Blurb view, with Text as the drill-down output type.
		/// </summary>
		private void DisplayTextView()
		{
			if (incrementalSearch != null)
				incrementalSearch.Visibility = IsFilterButtonVisible;
			dataPager.Refresh();
			if (reportViewerContext.CurrentView != Views.Text)
			{
				currentView = Views.Text;
				if (isInDrillDownMode)
					LoadReportIntersectionData(ReportContextInfo.ReportViewContext.PageIndex, ReportTextOutputType.Text);
				else
					LoadReportData(ReportContextInfo.ReportViewContext.PageIndex);
			}
			reportViewerContext.CurrentView = Views.Text;
		}

		/// <summary>
		/// Same pattern as the Blurb view, with CSV as the drill-down output type.
		/// </summary>
		private void DisplayCellsView()
		{
			if (incrementalSearch != null)
				incrementalSearch.Visibility = IsFilterButtonVisible;
			dataPager.Refresh();
			if (reportViewerContext.CurrentView != Views.Cells)
			{
				currentView = Views.Cells;

				if (isInDrillDownMode)
					LoadReportIntersectionData(ReportContextInfo.ReportViewContext.PageIndex, ReportTextOutputType.CSV);
				else
					LoadReportData(ReportContextInfo.ReportViewContext.PageIndex);
			}
			reportViewerContext.CurrentView = Views.Cells;
		}

		/// <summary>
		/// Cached tiles are shown again without a fetch. OnBeforeLoadingData clears Tiles, so the
		/// first switch to Tiles after a data load fetches them anew. The pager is not refreshed
		/// here.
		/// </summary>
		private void DisplayTilesView()
		{
			if(incrementalSearch != null)
				incrementalSearch.Visibility = IsFilterButtonVisible;
			if (reportViewerContext.CurrentView != Views.Tiles)
			{
				currentView = Views.Tiles;
				if (reportContextInfo.ReportViewContext.Tiles == null)
				{
					LoadTilesAsync();
				}
				else
				{
					ShowTiles();
				}
			}
			reportViewerContext.CurrentView = Views.Tiles;
		}

		private void DisplayCalendarView()
		{
			if (incrementalSearch != null)
				incrementalSearch.Visibility = System.Windows.Visibility.Collapsed;
			// Unlike the other views, currentView is set before the check. The calendar is
			// rendered only when switching in from another view.
			currentView = Views.Calendar;
			if (reportViewerContext.CurrentView != Views.Calendar)
			{
				RenderCalendarView();
			}
			reportViewerContext.CurrentView = Views.Calendar;
		}

		/// <summary>
		/// This method loads or renders nothing. It only sets the search box visibility and records
		/// Charts as the current view.
		/// </summary>
		private void DisplayChartView()
		{
			if (incrementalSearch != null)
				incrementalSearch.Visibility = IsFilterButtonVisible;
			currentView = Views.Charts;
			reportViewerContext.CurrentView = Views.Charts;
		}
		#endregion

		/// <summary>
		/// Drops the tiles and view result cached from the previous load, so views that reuse a
		/// cache fetch fresh data. ReportViewContext must be non-null here.
		/// </summary>
		private void OnBeforeLoadingData()
		{
			reportContextInfo.ReportViewContext.Tiles = null;
			reportContextInfo.ReportViewContext.ReportViewResult = null;
		}

		#endregion

		#region Constructors & Initializer

		/// <summary>
		/// The parameterless constructor runs first, so ComponentId is assigned after its setup.
		/// </summary>
		public ReportViewerPart(Guid componentId)
			: this()
		{
			this.ComponentId = componentId;
		}

		#endregion
		#region Properties

		/// <summary>
		/// Read-only and raises no change notification. The backing field is replaced only inside
		/// the class.
		/// </summary>
		public ReportContextInfo ReportContextInfo 
		{
			get { return reportContextInfo; }

		}
		/// <summary>
		/// Only the setter raises PropertyChanged, so bindings follow a context that is replaced as
		/// a whole.
		/// </summary>
		public ReportViewerContext ReportViewerContext
		{
			get
			{
				return reportViewerContext;
			}
			protected set
			{
				reportViewerContext = value;
				OnPropertyChanged("ReportViewerContext");
			}
		}

		[PropertyHidden]
		public string GridModeFilter { get; set; }
		[PropertyHidden]
		public string BlurbModeFilter { get; set; }
		[PropertyHidden]
		public string TextModeFilter { get; set; }

		#region Toolbar Properties
        /// <summary>
        /// Each of these buttons is Visible only when its option mode is Button. Every other
        /// OptionShowMode collapses it.
        /// </summary>
        [PropertyHidden]
        public Visibility IsRefreshButtonVisible
        {
            get
            {
                return showRefreshButton == OptionShowMode.Button ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        [PropertyHidden]
        public Visibility IsExportButtonVisible
        {
            get
            {
                return showExportButton == OptionShowMode.Button ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        [PropertyHidden]
        public Visibility IsFavoriteButtonVisible
		{
			get
			{
				return showFavoriteButton == OptionShowMode.Button ? Visibility.Visible : Visibility.Collapsed;
			}
		}
        [PropertyHidden]
        public Visibility IsRTEButtonVisible
        {
            get
            {
                // Four conditions must all hold: the toolbar layout is loaded, a context exists,
                // the report has runtime filters, and the mode is Button. ReportViewContext itself
                // is not null-checked here.
                if (loadToolbarLayout == true && reportContextInfo != null)
                {
                                if (reportContextInfo.ReportViewContext.HasRuntimeFilters == true && showRteButton == OptionShowMode.Button)
                        return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }
        [PropertyHidden]
        public int RuntimeFiltersCount
        {
            get
            {
                // Returns 0 while no report context exists.
                if (reportContextInfo != null)
                    return reportContextInfo.ReportViewContext.RuntimeFiltersCount;
                return 0;
            }
        }
        [PropertyHidden]
        public int ChartsCount
        {
            get
            {
                // Counts only the tabs that satisfy ChartTabPredicate, so other tabs are left out
                // of the total.
                return tabReport.Items.Count((tab) => this.ChartTabPredicate(tab));
            }
        }

        [PropertyHidden]
        public double ActionBarHeight
        {
            get
            {
                // A hidden action bar takes 0 height, so it takes up no room.
                return this.ShowActionBar ? 40 : 0;
            }
        }
		#endregion

		#region Toolbar Visibility Properites
        [PropertyHidden]
        public Visibility IsFilterButtonVisible
        {
            get
            {
                return showSearch ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        [PropertyHidden]
        public Visibility IsEmbeddedFilterEditorVisible
        {
            get { return this.isEmbeddedFilterEditorVisible; }
            set
            {
                // Returning early on an unchanged value avoids a redundant change notification.
                if (this.isEmbeddedFilterEditorVisible == value)
                    return;

                this.isEmbeddedFilterEditorVisible = value;
                OnPropertyChanged("IsEmbeddedFilterEditorVisible");
            }
        }

        [PropertyHidden]
        public Visibility IsSaveReportButtonVisible
        {
            get
            {
                // Collapsed unless the mode is Button, a report context with a view context
                // exists, and the grid view is enabled.
                if (showReportSaveButton != OptionShowMode.Button)
                    return Visibility.Collapsed;
                if (reportContextInfo == null || reportContextInfo.ReportViewContext == null)
                    return Visibility.Collapsed;
                return (IsGridViewEnabled) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        [PropertyHidden]
        public Visibility IsGroupActionsButtonVisible
        {
            get
            {
                // Visible only in the Data view.
                Visibility visibility = Visibility.Collapsed;
                if (this.IsGridViewEnabled && this.showGroupActionsButton)
                    visibility = Visibility.Visible;

                return visibility;
            }
        }

        [PropertyHidden]
        public Visibility IsGroupExpanderButtonVisible
        {
            get
            {
                Visibility visibility = Visibility.Collapsed;
                if(IsGridViewEnabled && showGroupExpanderMode == OptionShowMode.Button)
                {
                    // Even when enabled, the expander appears only while the grid has groups.
                    visibility = grid.HasGroups ? Visibility.Visible : Visibility.Collapsed;
                }
                return visibility;
            }
        }

        [PropertyHidden]
        public Visibility ClearSettingsVisibility
        {
            get
            {
                // Hidden when SaveGridSettingsMode is No. Otherwise it follows whether the grid
                // view is enabled.
                if (SaveGridSettingsMode == SettingsSaveMode.No)
                    return Visibility.Collapsed;
                return (IsGridViewEnabled) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        [PropertyHidden]
        public Visibility AreChartButtonsVisible
        {
            get
            {
                if (IsGridViewEnabled)
                {
                    // The charts view must be enabled for the chart buttons to show.
                    if ((ReportViews & Views.Charts) == Views.Charts)
                        return showChartButtonsMode == OptionShowMode.Button ? Visibility.Visible : Visibility.Collapsed;
                }
                
                return Visibility.Collapsed;
            }
        }
        [PropertyHidden]
        public Visibility IsAddChartButtonVisible
        {
            get
            {
                if (EnvironmentState == SilverEnvironmentState.Design)
                    return Visibility.Visible; // Ignore logic based on the report setup in the designer.
                
                // At run time, adding a chart needs a report context with at least one group.
                return (reportContextInfo != null && !reportContextInfo.Groups.IsEmpty()) ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        [PropertyHidden]
        public Visibility IsRemoveChartButtonVisible
        {
            get
            {
                if (EnvironmentState == SilverEnvironmentState.Design)
                    return Visibility.Visible; // Ignore logic based on the report setup in the designer.

                // At run time, only an ad hoc tab selected in tabReport can be removed.
                return (tabReport.SelectedItem is AdHocTabItem) ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        [PropertyHidden]
        public Visibility IsReportSelectorVisible
        {
            get 
            {
                if (allowReportSelection)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        #endregion

		#region Part View Properties

        [PropertyHidden]
        public Visibility IsNoControlVisible
        {
            get
            {
                // The checks run in this order: design or unknown environment, then a last
                // exception, then a loaded report id. The placeholder is Visible only at run time
                // when there is no error and no report id.
                if (EnvironmentState == SilverEnvironmentState.Design ||
                    EnvironmentState == SilverEnvironmentState.Unknown)
                    return Visibility.Collapsed;
                if (lastException != null)
                    return Visibility.Collapsed;
                if (reportContextInfo != null && reportContextInfo.ReportId != null)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }
        [PropertyHidden]
        public Visibility IsDesignTimeInfoVisible
        {
            get
            {
                return (EnvironmentState == SilverEnvironmentState.Design)
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }
        }

        [PropertyHidden]
        public Thickness DesignTimeInfoBorderThickness
        {
            get
            {
                // Child parts get a 1-pixel border around the design-time info. All other part
                // types get none.
                if (SilverPartType == SilverPartType.Child)
                    return new Thickness(1);
                return new Thickness(0);
            }
        }

        [PropertyHidden]
        public string DesignTimeInfoText
        {
            get
            {
                return designTimeInfoText;
            }
            set
            {
                if (designTimeInfoText == value)
                    return;
                designTimeInfoText = value;
                OnPropertyChanged("DesignTimeInfoText");
            }
        }

        [PropertyHidden]
        public bool IsStructureChanged
        {
            get
            {
                return isStructureChanged;
            }
            set
            {
                if (isStructureChanged == value)
                    return;
                isStructureChanged = value;
                OnPropertyChanged("IsStructureChanged");
            }
        }

        /// <summary>
        /// Obtains information about the report source that has the id DefaultReportID
        /// Populates DesignTimeInfoText
        /// </summary>
        private void UpdateDesignTimeReportInfo()
        {
            // Called on the UI thread, it returns outside design mode; in design mode it starts
            // itself again on a worker thread so the service lookup runs off the UI thread. A call
            // that is already off the UI thread skips the design-mode check. Each property write
            // is sent back to the UI thread.
            if (SilverDispatcher.IsOnUIThread)
            {
                if (!this.IsInDesignMode)
                    return;
                SilverDispatcher.StartThread(this.UpdateDesignTimeReportInfo);
                return;
            }

            // An empty or whitespace id shows the prompt and skips the lookup.
            if (string.IsNullOrWhiteSpace(this.DefaultReportID))
            {
                SilverDispatcher.Send(() =>
                {
                    this.DesignTimeInfoText = "Please select a report";
                });
                return;
            }

            SilverDispatcher.Send(() =>
            {
                this.DesignTimeInfoText = "Loading...";
            });

            try
            {
                // A missing element shows the prompt and clears DefaultReportName. The entity name
                // is passed as the argument to Send, and the delegate sets both properties on the
                // UI thread.
                ElementRegistration element =
                    SilverServices.ConfigSerivce.GetByID(SilverServices.Context, this.DefaultReportID);

                if (element == null)
                {
                    SilverDispatcher.Send(() =>
                    {
                        this.DesignTimeInfoText = "Please select a report";
                        this.DefaultReportName = null;
                    });
                    return;
                }

                SilverDispatcher.Send((string reportName) =>
                {
                    this.DesignTimeInfoText = string.Format("Report Source: {0}", reportName);
                    this.DefaultReportName = reportName;
                }, element.EntityName);
            }
            catch (Exception ex)
            {
                // On any failure the message goes into the info text and the report name is
                // cleared.
                SilverDispatcher.Send((string exceptionMessage) =>
                {
                    this.DesignTimeInfoText = string.Format("Error: {0}", exceptionMessage);
                    this.DefaultReportName = null;
                }, ex.Message);
            }
        }
        #endregion
		#endregion
		#region Methods

		#region Misc Methods
         public bool HasSettings
        {
            get
            {
                bool result = false;
                // False while no report context exists; otherwise the context decides.
                result |= reportContextInfo != null && reportContextInfo.HasSettings;
                return result;
            }
        }

		
		public string ToggleSelectionToolTipText
		{
			get
			{
				return this.allowGroupActions ? "Single selection" : "Multiple selection (Press CTRL or SHIFT to select multiple items)";
			}
		}

        /// <summary>
        /// Copies the part's settings onto the grid. AllowGrouping and AllowFiltering are inverted
        /// into the grid's Ignore flags, so AllowGrouping false sets IgnoreColumnGroupSetting true.
        /// </summary>
        private void UpdateGridProperties()
        {
            grid.SetGridPreviewProperties(this.PreviewDisplayMode, this.PreviewWidth, this.PreviewHeight, this.ActionHeight, this.PreviewShowActions);
			grid.IgnoreColumnGroupSetting = !AllowGrouping;
			grid.IgnoreColumnFilterSettings = !AllowFiltering;
            grid.ShowOnlyGroupValue = ShowOnlyGroupValue;
            grid.NoDataMessage = NoDataMessage;
			grid.CollapseGroupsOnLoading = CollapseGroupsOnLoading;
			grid.FilterRowActions = filterActions;
			grid.ActionCategoriesToShow = actionCategoriesToShow;
			grid.FilterRowActionsByName = filterActionsByName;
			grid.ActionsToShow = actionNamesToShow;
			grid.NavigateBehavior = GridModeNavigateBehavior;
			grid.ShowLinkOnHover = GridModeShowLinkOnHover;
        }
		#endregion

		#region Cells Mode

		[PropertyHidden]
		public int CellsDisplayColumns
		{
			get
			{
				// The clamp applies on read only. A stored 0 or -3 reads as 1, while the field
				// keeps the value as set. The setter raises no notification.
				return cellsDisplayColumns < 1 ? 1 : cellsDisplayColumns;
			}
			set
			{
				cellsDisplayColumns = value;
			}
		}

		[PropertyHidden]
		public bool UseCellsAlternatedBackground
		{
			get
			{
				return useCellsAlternatedBackground;
			}
			set
			{
				// Like the other cell-style setters, this raises PropertyChanged only when the
				// value actually changes.
				if (useCellsAlternatedBackground == value)
					return;
				useCellsAlternatedBackground = value;
				OnPropertyChanged("UseCellsAlternatedBackground");
			}
		}

		[PropertyHidden]
		public DesignerColor CellsNormalBackground
		{
			get
			{
				return cellsNormalBackground;
			}
			set
			{
				if (cellsNormalBackground == value)
					return;
				cellsNormalBackground = value;
				OnPropertyChanged("CellsNormalBackground");
			}
		}

		[PropertyHidden]
		public DesignerColor CellsAlternateBackground
		{
			get
			{
				return cellsAlternateBackground;
			}
			set
			{
				if (cellsAlternateBackground == value)
					return;
				cellsAlternateBackground = value;
				OnPropertyChanged("CellsAlternateBackground");
			}
		}
		#endregion

		#region Matrix Properties
		public Boolean HasMatrix
		{
			get
			{
				// False while either the report context or its view context is missing.
				if (reportContextInfo == null)
					return false;
				if (reportContextInfo.ReportViewContext == null)
					return false;
				return this.reportContextInfo.ReportViewContext.HasMatrix;
			}
		}

		[PropertyHidden]
		public Visibility IsSaveSnapshotButtonVisible
		{
			get
			{
                Visibility visibility = Visibility.Collapsed;
                // Visible only when the report is not itself a snapshot, snapshots are allowed and
                // the grid view is enabled.
                if (reportContextInfo != null && reportContextInfo.ReportViewContext != null &&
                    reportContextInfo.ReportViewContext.IsSnapshot == false && reportContextInfo.ReportViewContext.CanTakeSnapshots == true && IsGridViewEnabled == true)
					visibility = Visibility.Visible;

				return visibility;
			}
		}

		#endregion
		#endregion

        #region GridView RowsActions property.

        /// <summary>
        /// Raised with the action headers, entity type name and entity id of a single selected row.
        /// </summary>
        public event EventHandler<RowActionsEventArgs> SelectedRowActionsLoaded;

        /// <summary>
        /// Raised with the group actions available for several selected rows.
        /// </summary>
        public event EventHandler<RowsActionsEventArgs> SelectedRowsActionsLoaded;

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        private void OnSelectedRowActionsLoaded(ActionHeader[] actionHeaders, string entityTypeName, string entityId)
        {
            if (this.SelectedRowActionsLoaded != null)
                this.SelectedRowActionsLoaded(this, new RowActionsEventArgs(actionHeaders, entityTypeName, entityId));
        }

        private void OnSelectedRowsActionsLoaded(GroupAction[] actions)
        {
            if (this.SelectedRowsActionsLoaded != null)
                this.SelectedRowsActionsLoaded(this, new RowsActionsEventArgs(actions));
        }

        #endregion
	}
}
