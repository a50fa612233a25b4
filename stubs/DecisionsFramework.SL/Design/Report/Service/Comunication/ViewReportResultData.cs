// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): report data class ViewReportResultData.
namespace DecisionsFramework.Design.Report.Service.Comunication
{
    public partial class ViewReportResultData
    {
    }
}
