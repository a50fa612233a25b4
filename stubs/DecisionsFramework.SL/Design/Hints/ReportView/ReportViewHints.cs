// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the hints the server offers
// for a report viewer (refresh, save, search, print and report selection) and the context the viewer
// hands the hints service. Data classes only.
namespace DecisionsFramework.Design.Hints.ReportView
{
    /// <summary>Names the report view context the hints are asked for.</summary>
    public class ReportViewHintContext
    {
        public string ReportViewContextId { get; set; }
    }

    public class ReportViewRefreshHintData : AbstractHintData { }
    public class ReportViewSaveHintData : AbstractHintData { }
    public class ReportViewSearchHintData : AbstractHintData { }
    public class PrintReportHintData : AbstractHintData { }
    public class ReportViewSelectorHintData : AbstractHintData { }
}
