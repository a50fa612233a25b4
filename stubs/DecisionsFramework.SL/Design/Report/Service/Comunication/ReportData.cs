// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the columns and rows of a
// report result as the report viewer shows them.
using DecisionsFramework.ServiceLayer.Services.ContextData;

namespace DecisionsFramework.Design.Report.Service.Comunication
{
    public partial class ReportColumnInfo
    {
        public string Title { get; set; }
        public string FieldName { get; set; }
        public bool AllowSort { get; set; }
        public bool AllowGroup { get; set; }
        public string FullTypeName { get; set; }
        public bool IsVisible { get; set; }
        public bool IsHidden { get; set; }
        public TextWrapping Wrapping { get; set; }
        public double Width { get; set; }
        public SortOrder SortingOrder { get; set; }
        public TextAlignment Alignment { get; set; }
    }

    public partial class ReportRow
    {
        /// <summary>The row's values, one per column, named by the column's FieldName.</summary>
        public DataPair[] Data { get; set; }
        public EntityReportAction[] EntityActions { get; set; }
        public string PreviewText { get; set; }
    }

    public partial class ResultData
    {
        public ReportColumnInfo[] Columns { get; set; }
        public ReportRow[] Rows { get; set; }
    }

    /// <summary>How a report is laid out: its columns, groupings and sorts.</summary>
    public partial class ReportConfiguration
    {
        public ReportColumnInfo[] Columns { get; set; }
        public string[] Groups { get; set; }
        public string[] Sorts { get; set; }
    }

    /// <summary>A report as it is being viewed.</summary>
    public partial class ReportViewContext
    {
        public ReportViewConfiguration Configuration { get; set; }
        public DecisionsFramework.Design.Report.SubcalcFields.SubCalcFieldDefinition[] SubTotals { get; set; }
    }
}
