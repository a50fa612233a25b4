// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): report data class ReportFieldInfo.
namespace DecisionsFramework.Design.Report.Service.Comunication
{
    public partial class ReportFieldInfo
    {
    }
}
