/*
 * Walks up the visual tree, starting at the element itself, and returns the first ISilverContext
 * found, or null at the root.
 */
using System.Windows;
using System.Windows.Media;

namespace NorbeTix.UI.Contexts
{
    public static class SilverContextHelper
    {
        public static ISilverContext GetContext(UIElement element)
        {
            DependencyObject parent = element;
            while (parent != null && !(parent is ISilverContext))
                parent = VisualTreeHelper.GetParent(parent);
            return parent as ISilverContext;
        }
    }
}
