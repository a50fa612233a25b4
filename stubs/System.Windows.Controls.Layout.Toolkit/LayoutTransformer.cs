// Stands in for the Silverlight Toolkit's System.Windows.Controls.LayoutTransformer: a content control whose
// transform takes part in layout. WPF does that with every element's own LayoutTransform, which it inherits.
namespace System.Windows.Controls
{
    public class LayoutTransformer : ContentControl
    {
    }
}
