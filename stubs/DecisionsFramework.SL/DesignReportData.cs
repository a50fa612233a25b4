// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the data the report designer
// gets from the ReportingService: the report being designed (DesignReportContext) with its preview result,
// its data sources and filters (ReportElementInfo) and the fields they offer (ReportFieldInfo).
// Data classes only: they hold the values the service fills in.
using System;

namespace DecisionsFramework.Data.ORMapper
{
    public enum ORMResultOrder
    {
        Ascending,
        Descending
    }
}

namespace DecisionsFramework.Design.Report
{
    public partial class ChartInfo
    {
        public string ObjectContextID { get; set; }
    }
}

namespace DecisionsFramework.Design.Report.Matrix
{
    /// <summary>The matrix of a report: the dimensions on its rows and columns and whether each axis has a grand total.</summary>
    public partial class MatrixDefinition
    {
        public AbstractDimension[] RowDefinitions { get; set; }
        public AbstractDimension[] ColDefinitions { get; set; }
        public bool GrandTotalRows { get; set; }
        public bool GrandTotalColumns { get; set; }
    }

    public partial class Output
    {
        /// <summary>Why the matrix could not be computed; empty when it was.</summary>
        public string Error { get; set; }
        /// <summary>True when the data had more rows than the matrix may use.</summary>
        public bool DataLimitExceed { get; set; }
    }
}

namespace DecisionsFramework.Design.Report.Service.Comunication
{
    /// <summary>The kinds of elements a report is built from.</summary>
    public enum ReportElementType
    {
        DataSource,
        Filter,
        DataFilter,
        Data,
        ReportFilter,
        CalculatedColumn
    }

    /// <summary>A field a data source of the report offers.</summary>
    public partial class ReportFieldInfo
    {
        public string FieldName { get; set; }
        public string DisplayName { get; set; }
        public string FieldCategory { get; set; }
        public string DataSource { get; set; }
        public DecisionsFramework.Design.Flow.Mapping.DecisionsType DecisionsType { get; set; }
        public bool IsUsed { get; set; }
    }

    public partial class ReportColumnInfo
    {
        public string Id { get; set; }
        public string ObjectContextID { get; set; }
        public bool IsMergeTextInlineField { get; set; }
    }

    /// <summary>A data source, filter or other element of a report, or one that can be added.</summary>
    public partial class ReportElementInfo
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string ElementRegistrationID { get; set; }
        public ReportElementType ElementType { get; set; }
        public string FilterContextID { get; set; }
        public string ReportContextId { get; set; }
        public bool IsUsed { get; set; }
    }

    /// <summary>A report result as a grid shows it: its columns and rows, grouping and subtotals.</summary>
    public partial class ViewReportResultData : ResultData
    {
        public string[] ClientGroupBy { get; set; }
        public DecisionsFramework.Design.Report.SubcalcFields.SubCalcFieldDefinition[] SubTotals { get; set; }
    }

    /// <summary>The preview of the report being designed, with its settings.</summary>
    public partial class DesignReportResultData : ViewReportResultData
    {
        public string Name { get; set; }
        public int TotalRows { get; set; }
        public string SQLText { get; set; }
        public DecisionsFramework.Design.Report.ChartInfo[] Charts { get; set; }
        public DecisionsFramework.Design.Report.Matrix.MatrixDefinition MatrixDefinition { get; set; }
        public ReportFieldInfo[] InlineFields { get; set; }
        public DecisionsFramework.Design.Report.Matrix.IntersectionTemplate.TableTemplate CellTemplate { get; set; }
        public DecisionsFramework.Design.Report.Matrix.Output ReportAggregationData { get; set; }
        public string OrderByField { get; set; }
        public DecisionsFramework.Data.ORMapper.ORMResultOrder Order { get; set; }
        public bool UsePaging { get; set; }
        public int RowsPerPage { get; set; }
        public bool EnableSnapshot { get; set; }
        public bool TakeSnapshotOnSchedule { get; set; }
        public bool SnapshotScheduleStartImmediately { get; set; }
        public DateTime? SnapshotScheduleStartOn { get; set; }
        public int SnapshotScheduleDays { get; set; }
        public int SnapshotScheduleHours { get; set; }
        public int SnapshotScheduleMinutes { get; set; }
        public bool GenerateRunApi { get; set; }
        public bool GenerateRunStep { get; set; }
        public string GeneratedReportApiName { get; set; }
        public bool SpecifyOutputTypeName { get; set; }
        public string GeneratedDataTypeName { get; set; }
    }

    /// <summary>A report opened in the designer, as the server keeps it under ReportContextID.</summary>
    public partial class DesignReportContext
    {
        public string ReportContextID { get; set; }
        public string FolderId { get; set; }
        public DesignReportResultData Preview { get; set; }
        public ReportFieldInfo[] AvailableFields { get; set; }
        public ReportElementInfo[] Filters { get; set; }
        public string[] NotLoadedFilters { get; set; }
        public string Summary { get; set; }
        public string TextSummary { get; set; }
        public string BlurbSummary { get; set; }
        public string CalendarSummary { get; set; }
        public bool ShowDataView { get; set; }
        public bool ShowMatrixView { get; set; }
        public bool ShowRowSummaryView { get; set; }
        public bool ShowTextSummaryView { get; set; }
        public bool ShowBlurbSummaryView { get; set; }
        public bool ShowCellSummaryView { get; set; }
        public bool ShowCalendarSummaryView { get; set; }
        public bool ShowTileView { get; set; }
        public bool CanUseTiles { get; set; }
        public bool CanUseCalendar { get; set; }
    }
}

namespace DecisionsFramework.Design.Report.Service.Comunication
{
    /// <summary>The designer's client-side state of a report (summaries and which views show), saved with it.</summary>
    public partial class ReportClientData
    {
        public string[] GroupedCols { get; set; }
        public string SummaryMergeData { get; set; }
        public string TextMergeData { get; set; }
        public string BlurbMergeData { get; set; }
        public string CalendarMergeData { get; set; }
        public bool ShowDataView { get; set; }
        public bool ShowMatrixView { get; set; }
        public bool ShowRowSummaryView { get; set; }
        public bool ShowBlurbSummaryView { get; set; }
        public bool ShowTextSummaryView { get; set; }
        public bool ShowCalendarSummaryView { get; set; }
        public bool ShowCellSummaryView { get; set; }
        public bool ShowTileView { get; set; }
    }

    /// <summary>The properties of a report that the report wizard's last step saves.</summary>
    public partial class ReportPropertyData
    {
        public bool EnableSnapshot { get; set; }
        public bool GenerateRunApi { get; set; }
        public string GeneratedReportApiName { get; set; }
        public bool GenerateRunStep { get; set; }
        public bool SpecifyOutputTypeName { get; set; }
        public string GeneratedDataTypeName { get; set; }
        public bool UsePaging { get; set; }
        public int RowsPerPage { get; set; }
        public DecisionsFramework.Data.ORMapper.ORMResultOrder Order { get; set; }
        public string OrderByField { get; set; }
        public bool TakeSnapshotOnSchedule { get; set; }
        public bool SnapshotScheduleStartImmediately { get; set; }
        public DateTime? SnapshotScheduleStartOn { get; set; }
        public int SnapshotScheduleHours { get; set; }
        public int SnapshotScheduleMinutes { get; set; }
        public int SnapshotScheduleDays { get; set; }
    }

    /// <summary>A folder of the report designer's toolbox tree.</summary>
    public partial class ReportDesignerFolderInfo
    {
        public string FolderId { get; set; }
        public ReportElementInfo[] Elements { get; set; }
    }
}
