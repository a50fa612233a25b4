// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): data sent with a print/export job.
using DecisionsFramework.Design.Page.Layouts;

namespace DecisionsFramework.Design.Page
{
    /// <summary>Where the printed page comes from.</summary>
    public partial class PrintContext
    {
        public string FolderName { get; set; }
        public string FolderPath { get; set; }
        public string PageName { get; set; }
    }

    public partial class PDFSettings
    {
        public ExportElement PrintTemplate { get; set; }
    }
}
