// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the export element of a print
// page template's content area (where the printed page's own content goes). Data class only.
namespace DecisionsFramework.Design.Page.Layouts
{
    public class ExportTemplateContent : ExportElement
    {
    }
}
