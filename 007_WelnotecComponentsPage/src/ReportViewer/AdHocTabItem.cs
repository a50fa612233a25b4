using System.Windows.Controls;

namespace Welnotec.Components.Page.ReportViewer
{
    /// <summary>
    /// Tab of a chart the user added to the report viewer at run time (an ad hoc chart), told
    /// apart from the report's own chart tabs so that only it can be removed.
    /// </summary>
    public class AdHocTabItem : TabItem
    {
    }
}
