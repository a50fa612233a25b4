// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the export elements the
// page parts hand to the print/export service for a matrix and for a chart (which the server renders as
// an image, from the chart's data points). Data classes only.
using DecisionsFramework.Design.Report;
using DecisionsFramework.Design.Report.SubcalcFields;

namespace DecisionsFramework.Design.Page.Layouts
{
    public class ExportMatrixView : ExportElement
    {
        public string ComponentId { get; set; }
        public string FolderId { get; set; }
        public string ReportId { get; set; }
        public string ReportContextId { get; set; }
    }

    public class ExportChartView : ExportElement
    {
        public string ComponentId { get; set; }
        public string FolderId { get; set; }
        public string ReportId { get; set; }
        public ChartInfo ChartInfo { get; set; }
        public SubCalcFieldDefinition[] Series { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public ChartDataItem[] Items { get; set; }
    }

    /// <summary>One value the chart shows: its series, its label, the value and its display format.</summary>
    public class ChartDataItem
    {
        public string Series { get; set; }
        public string Label { get; set; }
        public double Value { get; set; }
        public string Format { get; set; }
    }
}
