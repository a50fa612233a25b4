// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): a report row sent as
// plain values in column order; the client turns Values into named Data pairs. Data class only.
namespace DecisionsFramework.Design.Report.Service.Comunication
{
    public class JsonReportRow : ReportRow
    {
        public object[] Values { get; set; }
    }
}
