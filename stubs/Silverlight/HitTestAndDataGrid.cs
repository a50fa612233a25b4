// Stands in for two Silverlight-only static members, as C# 14 extension members in the namespaces the callers
// import: VisualTreeHelper.FindElementsInHostCoordinates (hit test at a point of the root visual) and
// DataGridColumn.GetColumnContainingElement (the column a cell or header element belongs to).
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace System.Windows.Media
{
    public static class SilverlightHitTestExtensions
    {
        extension(VisualTreeHelper)
        {
            /// <summary>
            /// The elements of subtree under the point (given relative to the root of the subtree's
            /// window), topmost first, each followed by its ancestors within subtree.
            /// </summary>
            public static IEnumerable<UIElement> FindElementsInHostCoordinates(Point intersectingPoint, UIElement subtree)
            {
                var result = new List<UIElement>();
                if (subtree == null)
                    return result;

                Visual root = subtree;
                for (DependencyObject current = subtree; current != null; current = VisualTreeHelper.GetParent(current))
                {
                    if (current is Visual)
                        root = (Visual)current;
                }

                Point point = intersectingPoint;
                if (!ReferenceEquals(root, subtree))
                    point = root.TransformToDescendant(subtree).Transform(intersectingPoint);

                VisualTreeHelper.HitTest(subtree, null, hit =>
                {
                    for (DependencyObject current = hit.VisualHit; current != null; current = VisualTreeHelper.GetParent(current))
                    {
                        UIElement element = current as UIElement;
                        if (element != null && !result.Contains(element))
                            result.Add(element);
                        if (ReferenceEquals(current, subtree))
                            break;
                    }
                    return HitTestResultBehavior.Continue;
                }, new PointHitTestParameters(point));
                return result;
            }
        }
    }
}

namespace System.Windows.Controls
{
    public static class SilverlightDataGridColumnExtensions
    {
        extension(DataGridColumn)
        {
            /// <summary>The column of the cell or column header that holds element, or null.</summary>
            public static DataGridColumn GetColumnContainingElement(FrameworkElement element)
            {
                for (DependencyObject current = element; current != null; current = current is Visual ? VisualTreeHelper.GetParent(current) : LogicalTreeHelper.GetParent(current))
                {
                    DataGridCell cell = current as DataGridCell;
                    if (cell != null)
                        return cell.Column;
                    DataGridColumnHeader header = current as DataGridColumnHeader;
                    if (header != null)
                        return header.Column;
                }
                return null;
            }
        }
    }
}
