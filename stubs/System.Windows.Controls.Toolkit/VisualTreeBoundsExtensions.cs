// Stands in for the Silverlight Toolkit's VisualTreeExtensions.GetBoundsRelativeTo
// (System.Windows.Controls.Primitives): where an element lies in the coordinates of another element.
using System.Windows.Media;

namespace System.Windows.Controls.Primitives
{
    public static class VisualTreeBoundsExtensions
    {
        /// <summary>
        /// The element's bounds in the coordinates of otherElement, or null when the two have no
        /// common visual tree.
        /// </summary>
        public static Rect? GetBoundsRelativeTo(this FrameworkElement element, UIElement otherElement)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            if (otherElement == null)
                throw new ArgumentNullException("otherElement");
            try
            {
                GeneralTransform transform = element.TransformToVisual(otherElement);
                if (transform == null)
                    return null;
                return transform.TransformBounds(new Rect(0, 0, element.ActualWidth, element.ActualHeight));
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }
    }
}
