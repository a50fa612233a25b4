namespace Welnotec.Components.Page.ReportViewer
{
    /// <summary>
    /// A report viewer that shows only the text output view
    /// </summary>
    public class TextOutputReportViewer : ReportViewerPart
    {
        public TextOutputReportViewer()
        {
            // Text visibility ignores the page context, and only the text view is enabled.
            ignoreContextForTextVisibility = true;
            ReportViews = Views.Text;
            this.ComponentName = "Text Output Report Viewer";
            Title = this.ComponentName;
        }
    }
}
