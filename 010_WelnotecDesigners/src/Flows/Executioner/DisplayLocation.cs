/*
 * Where a window is placed: maximized, centered, or at one of six edge or corner positions.
 */
namespace Welnotec.Designers.Flows.Executioner
{
    public enum DisplayLocation
    {
        Maximized,
        Center,
        TopLeft,
        TopCenter,
        TopRight,
        BottomLeft,
        BottomCenter,
        BottomRight
    }
}
