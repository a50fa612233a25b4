// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): alignments of a cell template.
namespace DecisionsFramework.Design.Report.Matrix.IntersectionTemplate
{
    public enum TemplateHorizontalAlignment
    {
        Left,
        Center,
        Right,
        Full
    }

    public enum TemplateVerticalAlignment
    {
        Top,
        Center,
        Bottom
    }
}
