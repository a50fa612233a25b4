// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): what the report view
// service hands the report viewer (the view context with its configuration, paging, views and result)
// and the folder messages it refreshes on. Data classes only.
using DecisionsFramework.Data.DataTypes;
using DecisionsFramework.Design.Report.Calendar;
using DecisionsFramework.Design.Report.Matrix;
using DecisionsFramework.Design.Report.Matrix.IntersectionTemplate;
using DecisionsFramework.Design.Report.SubcalcFields;
using DecisionsFramework.Design.Report.Tiles;
using DecisionsFramework.ServiceLayer.Services.ContextData;

namespace DecisionsFramework.Design.Report
{
    /// <summary>The view a report opens in.</summary>
    public enum ReportView
    {
        Data,
        Matrix,
        Charts,
        Tiles,
        Blurb,
        Text,
        Calendar,
        Cells,
        [System.ComponentModel.Description("Rich Text")]
        BlurbSummaryFromMatrix,
        [System.ComponentModel.Description("Text List")]
        TextSummaryFromMatrix,
        [System.ComponentModel.Description("Layout Based View")]
        CellSummaryFromMatrix,
        [System.ComponentModel.Description("Calendar")]
        CalendarSummaryFromMatrix
    }

    /// <summary>What a report does with a group of selected rows.</summary>
    public enum ReportGroupActionBehavior
    {
        None,
        OpenFlow
    }

    public partial class ChartInfo
    {
        public string Title { get; set; }
        public bool IsUserDefined { get; set; }
        /// <summary>True for a chart of the report's totals (row count) rather than of its groups.</summary>
        public bool UseTotals { get; set; }
        public string GroupName { get; set; }
        public SubCalcFieldDefinition[] Series { get; set; }
        public string RecordCountDescription { get; set; }
        public string[] CategoryLabels { get; set; }
        /// <summary>False hides the series editor of the chart settings.</summary>
        public bool EditChartSeries { get; set; } = true;
        public bool CanUseCustomColors { get; set; }
        public bool ShowTitle { get; set; } = true;
        /// <summary>True lets a click on a chart value open the rows behind it.</summary>
        public bool AllowDataBrowsing { get; set; }
    }
}

namespace DecisionsFramework.Design.Report.SubcalcFields
{
    public enum CalculationType
    {
        Count,
        GroupedBy
    }

    public partial class SubCalcFieldDefinition
    {
        public string FieldName { get; set; }
        public CalculationType TypeOfCalc { get; set; }
    }
}

namespace DecisionsFramework.Design.Report.Service.Comunication
{
    /// <summary>How a report is viewed by one viewer: its layout plus the viewer's paging, filters and stored sizes.</summary>
    public class ReportViewConfiguration : ReportConfiguration
    {
        public string CultureName { get; set; }
        public string ComponentId { get; set; }
        public string PageId { get; set; }
        public bool SaveGridSettings { get; set; }
        public bool SaveGridSettingsForAnyFolder { get; set; }
        public string TextFilter { get; set; }
        public double? PreviewWidth { get; set; }
        public double? PreviewHeight { get; set; }
        public double? ActionHeight { get; set; }
        public DataPair[] FilterValues { get; set; }
        public bool? LimitMatrixRowsAndColumns { get; set; }
        public int MatrixMaxRows { get; set; }
        public int MatrixMaxColumns { get; set; }
        public int? RowsPerPage { get; set; }
        public bool? CanAddColumns { get; set; }
        public long Timestamp { get; set; }
        public ChartInfo[] UserCharts { get; set; }
    }

    /// <summary>The rows of one page of a report and its other outputs.</summary>
    public class ReportViewResult
    {
        public ReportRow[] Rows { get; set; }
        public JsonReportRow[] JsonRows { get; set; }
        public ReportTextOutput[] BlurbOutput { get; set; }
        public ReportTextOutput[] TextOutput { get; set; }
        public ReportCells ReportCells { get; set; }
        public int RowCount { get; set; }
        /// <summary>True when Rows holds only the rows changed since the last result (IsNew/IsDeleted mark them).</summary>
        public bool RowDeltasComputed { get; set; }
    }

    /// <summary>The layout based (cells) output of a report: one cell per row, laid out by Template.</summary>
    public class ReportCells
    {
        public TableTemplate Template { get; set; }
        public ReportCellOutput[] Cells { get; set; }
    }

    public class ReportCellOutput
    {
        /// <summary>The cell's values, one DataPair[] per template row.</summary>
        public DataPair[][] CellData { get; set; }
    }

    public partial class ReportTextOutput
    {
        /// <summary>The output as rich text markup.</summary>
        public string Text { get; set; }
    }

    public partial class ReportRow
    {
        public int RowId { get; set; }
        public bool IsNew { get; set; }
        public bool IsDeleted { get; set; }
    }

    public partial class ReportViewContext
    {
        public string ContextId { get; set; }
        public string ReportId { get; set; }
        public string ReportName { get; set; }
        public string FolderId { get; set; }
        public DecisionsFramework.Design.Report.ReportView DefaultView { get; set; }
        public bool IsFavorite { get; set; }
        public bool IsSnapshot { get; set; }
        public bool CanEditReport { get; set; }
        public bool CanTakeSnapshots { get; set; }
        public bool HasChangesInConfiguration { get; set; }

        public int PageIndex { get; set; }
        public int PageCount { get; set; }
        public bool UnknownPageCount { get; set; }
        public bool AutoPaging { get; set; }
        public long DataViewRowCount { get; set; }

        public string[] RuntimeFilters { get; set; }
        public string[] SharedFilters { get; set; }
        public bool HasRuntimeFilters { get; set; }
        public int RuntimeFiltersCount { get; set; }

        public ReportViewResult ReportViewResult { get; set; }
        public Output MatrixOutput { get; set; }
        public bool HasMatrix { get; set; }
        public bool ShowMatrixIntersectionData { get; set; }
        public Output ReportAggregationData { get; set; }
        public bool HasSubTotals { get; set; }
        public ChartInfo[] Charts { get; set; }
        public ReportTile[] Tiles { get; set; }
        public bool HasTiles { get; set; }
        public CalendarItem[] CalendarItems { get; set; }
        public bool HasCalendar { get; set; }
        public bool HasBlurbSummary { get; set; }
        public bool HasTextSummary { get; set; }
        public bool ShowCellsTemplate { get; set; }

        public ReportGroupActionBehavior GroupActionBehavior { get; set; }
        public FlowReference[] FlowGroupActions { get; set; }
        /// <summary>Flows that turn the report into a file (print, send).</summary>
        public FlowReference[] OutputHandlers { get; set; }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.Folder
{
    public partial class FolderChangedMessage
    {
        public string FolderId { get; set; }
    }

    public partial class FolderAddedMessage
    {
        public string FolderId { get; set; }
    }

    public partial class FolderRemovedMessage
    {
        public string FolderId { get; set; }
    }

    public partial class FolderEntitiesChangedMessage
    {
        public string FolderId { get; set; }
        public string[] EntityIds { get; set; }
    }
}
