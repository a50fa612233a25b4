// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the report viewer's data
// from the report view service (tiles, calendar items, cell outputs), the export element of a report
// view, and the print/export contract that hands a part's runtime data to the exporter. Data classes only.
using System;
using DecisionsFramework.ServiceLayer.Services.ContextData;

namespace DecisionsFramework.Design.Page
{
    /// <summary>A printable part that also hands its component id and runtime data (e.g. its report context) to the exporter.</summary>
    public interface IPrintExportEx
    {
        string ComponentId { get; }
        DataPair[] RuntimeData { get; }
    }
}

namespace DecisionsFramework.Design.Page.Layouts
{
    /// <summary>Export of a report view: the server renders the rows of the given report context.</summary>
    public class ExportReportView : ExportElement
    {
        public string ComponentId { get; set; }
        public string FolderId { get; set; }
        public string ReportId { get; set; }
        public string ReportContextId { get; set; }
    }
}

namespace DecisionsFramework.Design.Report.Tiles
{
    /// <summary>One tile of a report: a named group of rows and how many rows it holds.</summary>
    public class ReportTile
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public int Count { get; set; }
    }
}

namespace DecisionsFramework.Design.Report.Calendar
{
    /// <summary>One report row placed on the calendar.</summary>
    public class CalendarItem
    {
        public int RowId { get; set; }
        public string Title { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
    }
}
