/*
 * Sizing kinds for form layout elements, each tagged with a TransformToString text equal to its
 * name.
 */
namespace Welnotec.Designers.Forms.Containers.Internals
{
    public enum LayoutElementType
    {
        [TransformToString("Fixed")]
        Fixed,
        [TransformToString("Grow")]
        Grow,
        [TransformToString("Resize")]
        Resize
    }
}
