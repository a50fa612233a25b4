/*
 * Sets up the inherited report viewer part for the blurb view by giving it a name, a title and the
 * blurb-visibility flag when it is constructed.
 */
namespace Welnotec.Components.Page.ReportViewer
{
    public class BlurbReportViewer : ReportViewerPart
    {
        public BlurbReportViewer()            
        {
            this.ComponentName = "Blurb Report Viewer";
            Title = ComponentName;
            this.ignoreContextForBlurbVisibility = true;
            this.ReportViews = Views.Blurb;
        }
    }
}
