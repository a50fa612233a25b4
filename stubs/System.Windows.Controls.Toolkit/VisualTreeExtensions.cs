// Stands in for the Silverlight Toolkit's System.Windows.Controls.Primitives.VisualTreeExtensions: walks of the
// visual tree above and below an element.
using System.Collections.Generic;
using System.Windows.Media;

namespace System.Windows.Controls.Primitives
{
    public static class VisualTreeExtensions
    {
        /// <summary>The element's visual parents, nearest first.</summary>
        public static IEnumerable<DependencyObject> GetVisualAncestors(this DependencyObject element)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            for (DependencyObject parent = VisualTreeHelper.GetParent(element); parent != null; parent = VisualTreeHelper.GetParent(parent))
                yield return parent;
        }

        /// <summary>The element's visual descendants, breadth first.</summary>
        public static IEnumerable<DependencyObject> GetVisualDescendants(this DependencyObject element)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            Queue<DependencyObject> pending = new Queue<DependencyObject>();
            pending.Enqueue(element);
            while (pending.Count > 0)
            {
                DependencyObject current = pending.Dequeue();
                int count = VisualTreeHelper.GetChildrenCount(current);
                for (int i = 0; i < count; i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(current, i);
                    yield return child;
                    pending.Enqueue(child);
                }
            }
        }
    }
}
