// Stands in for the Silverlight Toolkit's System.Windows.Controls.ItemsControlExtensions.GetItemsHost: the panel that
// lays out an items control's items.
using System.Windows.Media;

namespace System.Windows.Controls
{
    public static class ItemsControlExtensions
    {
        /// <summary>
        /// The first panel in the control's visual tree that hosts its items; null before the template is applied.
        /// </summary>
        public static Panel GetItemsHost(this ItemsControl control)
        {
            if (control == null)
                throw new ArgumentNullException("control");
            return FindItemsHost(control);
        }

        private static Panel FindItemsHost(DependencyObject parent)
        {
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                Panel panel = child as Panel;
                if (panel != null && panel.IsItemsHost)
                    return panel;
                // Items controls nested in the template host their own items.
                if (child is ItemsControl)
                    continue;
                Panel found = FindItemsHost(child);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
