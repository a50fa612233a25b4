// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): a page rendered for export
// (to PDF, HTML or Excel), as the client hands it to the print-export service.
namespace DecisionsFramework.Design.Page.Layouts
{
    public partial class ExportElement
    {
    }
}
