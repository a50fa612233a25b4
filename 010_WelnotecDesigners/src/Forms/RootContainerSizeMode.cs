/*
 * Sizing modes for a form's root container: fixed, or growing or resizing to follow either the
 * surrounding container or the content; each TransformToString text equals the value name.
 */
namespace Welnotec.Designers.Forms
{
    public enum RootContainerSizeMode
    {
        [TransformToString("Fixed")]
        Fixed,
        [TransformToString("GrowWithContainer")]
        GrowWithContainer,
        [TransformToString("ResizeWithContainer")]
        ResizeWithContainer,
        [TransformToString("GrowWithContent")]
        GrowWithContent,
        [TransformToString("ResizeWithContent")]
        ResizeWithContent,
    }
}
