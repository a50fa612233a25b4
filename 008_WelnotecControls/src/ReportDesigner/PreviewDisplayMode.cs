/*
 * Defines six named options for where, or whether, a preview appears.
 */
namespace Welnotec.Controls.ReportDesigner
{
    public enum PreviewDisplayMode
    {
        Inline,
        Bottom,
        Tooltip,
        None,
        RightSide,
        ElementMenu
    }
}
