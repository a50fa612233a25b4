// Stands in for the Silverlight Toolkit's System.Windows.Controls.LayoutTransformer: a content control whose
// transform takes part in layout. WPF does that with every element's own LayoutTransform, which it inherits.
namespace System.Windows.Controls
{
    public class LayoutTransformer : ContentControl
    {
        /// <summary>
        /// Lays the content out again at once with the current LayoutTransform, after the transform's values
        /// (e.g. a ScaleTransform's ScaleX) have changed: WPF's measure and arrange passes apply it.
        /// </summary>
        public void ApplyLayoutTransform()
        {
            InvalidateMeasure();
            InvalidateArrange();
            UpdateLayout();
        }
    }
}
