// Stands in for the Silverlight Toolkit's System.Windows.Controls.ScrollViewerExtensions.ScrollIntoView: scrolls a
// scroll viewer the least needed to show an element inside it.
using System.Windows.Media;

namespace System.Windows.Controls
{
    public static class ScrollViewerExtensions
    {
        public static void ScrollIntoView(this ScrollViewer viewer, FrameworkElement element)
        {
            if (viewer == null)
                throw new ArgumentNullException("viewer");
            if (element == null)
                throw new ArgumentNullException("element");
            if (!viewer.IsAncestorOf(element))
                return;
            Rect bounds = element.TransformToVisual(viewer).TransformBounds(new Rect(element.RenderSize));

            if (bounds.Top < 0)
                viewer.ScrollToVerticalOffset(viewer.VerticalOffset + bounds.Top);
            else if (bounds.Bottom > viewer.ViewportHeight)
                viewer.ScrollToVerticalOffset(viewer.VerticalOffset + System.Math.Min(bounds.Top, bounds.Bottom - viewer.ViewportHeight));

            if (bounds.Left < 0)
                viewer.ScrollToHorizontalOffset(viewer.HorizontalOffset + bounds.Left);
            else if (bounds.Right > viewer.ViewportWidth)
                viewer.ScrollToHorizontalOffset(viewer.HorizontalOffset + System.Math.Min(bounds.Left, bounds.Right - viewer.ViewportWidth));
        }
    }
}
