// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the text outputs and the
// summary a report view returns, and the kinds of text output a view can ask for. Data classes only.
using DecisionsFramework.ServiceLayer.Services.ContextData;

namespace DecisionsFramework.Design.Report.Service.Comunication
{
    public enum ReportTextOutputType
    {
        HTML,
        CSV,
        Text,
        Blurb,
        CellHierarchy,
        PopulatedList
    }

    /// <summary>One output of a report row; GroupData holds the row's grouping values.</summary>
    public class ReportCustomOutput
    {
        public DataPair[] GroupData { get; set; }
    }

    public partial class ReportTextOutput : ReportCustomOutput
    {
    }

    /// <summary>Row total of a report, and the historical value a counter compares it with.</summary>
    public class ReportSummary
    {
        public int TotalRows { get; set; }
        public decimal HistoricalValue { get; set; }
    }
}
