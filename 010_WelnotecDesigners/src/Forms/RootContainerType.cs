/*
 * Layout kinds a form's root container can take; the two stack values carry spaced
 * TransformToString texts such as "Vertical Stack".
 */
namespace Welnotec.Designers.Forms
{
    public enum RootContainerType
    {
        [TransformToString("Canvas")]
        Canvas,
        [TransformToString("Grid")]
        Grid,
        [TransformToString("Vertical Stack")]
        VerticalStack,
        [TransformToString("Horizontal Stack")]
        HorizontalStack,
        [TransformToString("Tabs")]
        Tabs,
    }
}
