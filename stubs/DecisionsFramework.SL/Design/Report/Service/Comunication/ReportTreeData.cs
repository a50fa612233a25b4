// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the entries of the report
// and chart-source trees the report service returns (reports, snapshots, favorites, folders, subtotal
// series). Data classes only.
using DecisionsFramework.Design.Report.SubcalcFields;

namespace DecisionsFramework.Design.Report.Service.Comunication
{
    public class ReportForTree
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public bool IsReport { get; set; }
        public bool IsSnapshot { get; set; }
        public bool IsFavorite { get; set; }
        public bool IsDefault { get; set; }
        public bool IsUserView { get; set; }
        public ReportForTree[] Children { get; set; }
    }

    public class ChartSourceForTree
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public bool IsReport { get; set; }
        public bool IsFavorite { get; set; }
        public ChartSourceForTree[] Children { get; set; }
        /// <summary>The subtotal series of a report entry; null on folders.</summary>
        public SubCalcFieldDefinition[] Series { get; set; }
        /// <summary>The chart takes its data from the report's matrix, not its subtotals.</summary>
        public bool UseMatrix { get; set; }
    }
}
