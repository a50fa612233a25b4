using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using DecisionsFramework;
using DecisionsFramework.Utilities;

namespace NorbeTix.UI
{
    public static class Extenders
    {
        /// <summary>
        /// The reasons of the issues, one per line (each with its detail after a colon when it has one).
        /// </summary>
        public static string BuildValidationIssuesMessage(DecisionsFramework.ValidationIssue[] issues)
        {
            System.Text.StringBuilder message = new System.Text.StringBuilder();
            foreach (DecisionsFramework.ValidationIssue issue in issues ?? new DecisionsFramework.ValidationIssue[0])
            {
                if (issue == null)
                    continue;
                message.Append(issue.Reason);
                if (!string.IsNullOrEmpty(issue.Detail))
                    message.Append(": ").Append(issue.Detail);
                message.AppendLine();
            }
            return message.ToString();
        }

        /// <summary>
        /// Verifies whether a <see cref="GlobalPoint"/> is inside a given element.
        /// </summary>
        /// <param name="location"><see cref="GlobalPoint"/> to verify.</param>
        /// <param name="element">Element where the location belongs.</param>
        /// <returns>True if the <see cref="GlobalPoint"/> is inside the specified element, false otherwise.</returns>
        /// <summary>
        /// The T provided to source by it or its parents (see ProviderHelper).
        /// </summary>
        public static T GetProvidedStuff<T>(DependencyObject source)
        {
            return Providers.ProviderHelper.GetProvidedStuff<T>(source);
        }

        public static bool IsInside(this GlobalPoint location, UIElement element)
        {
            var point = location.GetPoint(element);
            // The bounds are inclusive, so a point lying exactly on the right or bottom edge
            // counts as inside; the test uses RenderSize and so ignores any clipping.
            return point.X >= 0 && point.Y >= 0 && point.X <= element.RenderSize.Width && point.Y <= element.RenderSize.Height;
        }

        /// <summary>
        /// Verifies whether a <see cref="GlobalPoint"/> is inside a given element.
        /// </summary>
        /// <param name="element">Element to verify.</param>
        /// <param name="location"><see cref="GlobalPoint"/> where the element resides.</param>
        /// <returns>True if the <see cref="GlobalPoint"/> is inside the specified element, false otherwise.</returns>
        public static bool IsInside(this UIElement element, GlobalPoint location)
        {
            var point = location.GetPoint(element);
            // The same inclusive edge test as the other overload, with the operands swapped so it
            // reads from the element's side.
            return point.X >= 0 && point.Y >= 0 && point.X <= element.RenderSize.Width && point.Y <= element.RenderSize.Height;
        }

        /// <summary>
        /// Retrieve the center of the element.
        /// </summary>
        /// <param name="element">Element to retrieve the center from.</param>
        /// <returns>A <see cref="GlobalPoint"/>.</returns>
        public static GlobalPoint CenterOf(this FrameworkElement element)
        {
            // Half of RenderSize in the element's own coordinates; a 100 x 40 element gives (50,
            // 20). Before the first layout pass RenderSize is zero, so the centre is (0, 0).
            return new GlobalPoint(element, new Point(element.RenderSize.Width / 2, element.RenderSize.Height / 2));
        }

        /// <summary>
        /// Retrieve the center of the element based onto the target element.
        /// </summary>
        /// <param name="element">Element to retrieve the center from.</param>
        /// <param name="targetElement">Element to base the center.</param>
        /// <returns>A <see cref="Point"/>.</returns>
        public static Point CenterOf(this FrameworkElement element, UIElement targetElement)
        {
            var point = new Point(element.RenderSize.Width / 2, element.RenderSize.Height / 2);
            // The centre is first computed locally and then mapped into the target's space, so any
            // transforms on either element shift the result.
            return element.TransformToVisual(targetElement).Transform(point);
        }

        /// <summary>
        /// Verifies whether a <see cref="Point"/> is inside a list of <see cref="Point"/> with the segments.
        /// </summary>
        /// <param name="points">
        /// <see cref="PointCollection"/> to search through.
        /// </param>
        /// <param name="point">
        /// <see cref="Point"/> to locate.
        /// </param>
        /// <param name="radius">
        /// Radius (in pixels) to include in the search.
        /// </param>
        /// <returns>
        /// The zero-based index of the segment in the collection; otherwise, -1.
        /// </returns>
        public static int IndexOfSegment(this PointCollection points, Point point, double radius)
        {
            Point segmentPoint;
            return points.IndexOfSegment(point, radius, out segmentPoint);
        }

        /// <summary>
        /// Verifies whether a <see cref="Point"/> is inside a list of <see cref="Point"/> with the segments.
        /// </summary>
        /// <param name="points">
        /// <see cref="PointCollection"/> to search through.
        /// </param>
        /// <param name="point">
        /// <see cref="Point"/> to locate.
        /// </param>
        /// <param name="radius">
        /// Radius (in pixels) to include in the search.
        /// </param>
        /// <param name="segmentPoint">
        /// Returns the calculated segment point, or <see cref="double.NaN"/> if not found.
        /// </param>
        /// <returns>
        /// The zero-based index of the segment in the collection; otherwise, -1.
        /// </returns>
        public static int IndexOfSegment(this PointCollection points, Point point, double radius, out Point segmentPoint)
        {
            // Fewer than two points form no segment, so an empty or single-point collection
            // returns -1 with a NaN point.
            if (points.Count > 1)
            {
                for (int i = 0; i < points.Count - 1; i++)
                {
                    // Segments are tested in order and the first one within the radius wins, even
                    // if a later segment lies closer.
                    if (point.DistanceToSegment(points[i], points[i + 1], out segmentPoint) <= radius)
                        return i;
                }
            }

            // NaN marks "no segment"; compare with double.IsNaN, because NaN never equals itself.
            segmentPoint = new Point(double.NaN, double.NaN);
            return -1;
        }

        /// <summary>
        /// Retrieve the enum string values.
        /// </summary>
        /// <param name="enumType">Enum type.</param>
        /// <returns>An array of string containing the enum values.</returns>
        public static string[] GetEnumNames(this Type enumType)
        {
            if (!enumType.IsEnum)
                throw new ArgumentException("Type is not an enum.", "enumType");

            // Only public static fields are read, so the names follow field order; this is
            // normally declaration order, not value order.
            FieldInfo[] fields = enumType.GetFields(BindingFlags.Static | BindingFlags.Public);
            string[] data = new string[fields.Length];
            for (int i = 0; i < fields.Length; i++)
                data[i] = fields[i].Name;
            return data;
        }

        /// <summary>
        /// Verifies whether the element has a certain parent.
        /// </summary>
        /// <param name="element">Element to verify.</param>
        /// <param name="parent">Parent to match.</param>
        /// <returns>True if the element is a child of the parent.</returns>
        public static bool IsChildOf(this DependencyObject element, DependencyObject parent)
        {
            // The walk starts at the element itself, so an element counts as a child of itself.
            for (var elem = element; elem != null; elem = VisualTreeHelper.GetParent(elem))
            {
                if (elem == parent)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Find the child elements with the matching type.
        /// </summary>
        /// <typeparam name="T">Type of object to find.</typeparam>
        /// <param name="element">Object to iterate through.</param>
        /// <param name="searchInSubTreeCondition">Whether to search the sub tree.</param>
        /// <returns>The child element with matching type.</returns>
        public static IEnumerable<T> FindChildren<T>(this DependencyObject element, Func<UIElement, bool> searchInSubTreeCondition)
        {
            if (element == null)
                yield break;

            if (searchInSubTreeCondition == null)
                searchInSubTreeCondition = x => true;

            // The search is breadth-first, so shallower matches come out before deeper ones.
            Queue<DependencyObject> queue = new Queue<DependencyObject>();
            queue.Enqueue(element);
            while (queue.Count > 0)
            {
                DependencyObject depObj = queue.Dequeue();
                if (depObj == null)
                    continue;

                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    var child = VisualTreeHelper.GetChild(depObj, i);
                    // A match is yielded before the condition is checked, so a matching element is
                    // returned even when its own subtree is skipped.
                    if (child is T)
                        yield return (T)(object)child;

                    // The condition only stops descent into that child's subtree; its siblings are
                    // still visited.
                    if (child is UIElement && !searchInSubTreeCondition((UIElement)child))
                        continue;

                    if (child != null)
                        queue.Enqueue(child);
                }
            }
        }

        /// <summary>
        /// Find the first child element that matches the specified type.
        /// </summary>
        /// <typeparam name="T">Type of object to find.</typeparam>
        /// <param name="element">Object to iterate through.</param>
        /// <param name="searchInSubTreeCondition">Whether to search the sub tree.</param>
        /// <returns>The first child element with matching type.</returns>
        public static T FindFirstChild<T>(this DependencyObject element, Func<UIElement, bool> searchInSubTreeCondition)
        {
            // The sequence is lazy, so the walk stops at the first match.
            return element.FindChildren<T>(searchInSubTreeCondition).FirstOrDefault();
        }
        
        /// <summary>
        /// Scrolls the <see cref="ScrollViewer"/> to an element.
        /// </summary>
        /// <param name="scrollViewer">
        /// <see cref="ScrollViewer"/> being used.
        /// </param>
        /// <param name="element">
        /// Element to locate.
        /// </param>
        public static void ScrollToElement(this ScrollViewer scrollViewer, UIElement element)
        {
            // Descendants are treated as a flat list; the loop below adds up their sizes up to and
            // including the target, and uses that sum as an estimated offset.
            var descendants = scrollViewer.GetVisualDescendants().Cast<UIElement>();

            double width = 0, height = 0;
            int i = -1;
            do
            {
                i++;
                // If the element is not found, the sum covers every descendant.
                if (descendants.Count() <= i)
                    break;
                width += descendants.ElementAt(i).RenderSize.Width;
                height += descendants.ElementAt(i).RenderSize.Height;
            } while (!descendants.ElementAt(i).Equals(element));

            if (scrollViewer.HorizontalScrollBarVisibility == ScrollBarVisibility.Auto || scrollViewer.HorizontalScrollBarVisibility == ScrollBarVisibility.Visible)
            {
                // The view scrolls only when the estimated end lies past the right edge, and it
                // scrolls so that edge lines up with the viewport's right edge.
                if (scrollViewer.HorizontalOffset + scrollViewer.ViewportWidth < width)
                {
                    // move to the right
                    width = width - scrollViewer.ViewportWidth;
                    scrollViewer.ScrollToHorizontalOffset(width);
                }
            }

            if (scrollViewer.VerticalScrollBarVisibility == ScrollBarVisibility.Auto || scrollViewer.VerticalScrollBarVisibility == ScrollBarVisibility.Visible)
            {
                if (scrollViewer.VerticalOffset + scrollViewer.ViewportHeight < height)
                {
                    // move down
                    height = height - scrollViewer.ViewportHeight;
                }
                else if (scrollViewer.VerticalOffset > height)
                {
                    // move up
                    height = height - scrollViewer.ViewportHeight;
                }
                else
                {
                    // The estimate falls inside the current view, so the offset is kept unchanged.
                    height = scrollViewer.VerticalOffset;
                }
                scrollViewer.ScrollToVerticalOffset(height);
            }
        }

        /// <summary>
        /// Raises the event.
        /// </summary>
        /// <param name="event">Event to raise.</param>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Arguments to pass.</param>
        public static void RaiseEvent(this EventHandler @event, object sender, EventArgs e)
        {
            if (@event != null)
            {
                @event.Invoke(sender, e);
            }
        }

        /// <summary>
        /// Raises the event.
        /// </summary>
        /// <typeparam name="T">Type of event handler.</typeparam>
        /// <param name="event">Event to raise.</param>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Arguments to pass.</param>
        public static void RaiseEvent<T>(this EventHandler<T> @event, object sender, T e)
            where T : EventArgs
        {
            if (@event != null)
            {
                @event.Invoke(sender, e);
            }
        }

        /// <summary>
        /// Raises the event.
        /// </summary>
        /// <param name="event">Event to raise.</param>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Arguments to pass.</param>
        public static void RaiseEvent(this RoutedEventHandler @event, object sender, RoutedEventArgs e)
        {
            if (@event != null)
            {
                @event.Invoke(sender, e);
            }
        }

        /// <summary>
        /// Raises the event.
        /// </summary>
        /// <param name="event">Event to raise.</param>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Arguments to pass.</param>
        public static void RaiseEvent(this PropertyChangedEventHandler @event, object sender, PropertyChangedEventArgs e)
        {
            if (@event != null)
            {
                @event.Invoke(sender, e);
            }
        }


        /// <summary>
        /// Retrieves the value from the data by using the property name as source.
        /// </summary>
        /// <param name="data">Object source.</param>
        /// <param name="propertyName">Property name.</param>
        /// <returns>The resolved value.</returns>
        public static object GetValue(this object data, string propertyName)
        {
            // A null object or a blank name gives null instead of throwing.
            if (data == null || string.IsNullOrWhiteSpace(propertyName))
                return null;

            object result = null;
            // Only public instance properties are found. If the name matches none, the result is
            // null, the same as a property whose value is null.
            PropertyInfo pi = data.GetType().GetProperty(propertyName);
            if (pi != null)
                result = pi.GetValue(data, null);

            return result;
        }

        /// <summary>
        /// Retrieves the value from the data by using the property name as source.
        /// </summary>
        /// <typeparam name="T">Type of value to retrieve.</typeparam>
        /// <param name="data">Object source.</param>
        /// <param name="propertyName">Property name.</param>
        /// <returns>The resolved value.</returns>
        public static T GetValue<T>(this object data, string propertyName)
        {
            if (data == null || string.IsNullOrWhiteSpace(propertyName))
                return default(T);

            object value = GetValue(data, propertyName);

            // A value of the wrong type, or a null value, gives default(T) and no cast error; a
            // boxed int will not match T of long.
            if (value is T)
                return (T)value;

            return default(T);
        }

        public static bool IsDate(this object value)
        {
            if (value == null)
                return false;
            return value.GetType().IsDate();
        }
        public static bool IsDate(this Type type)
        {
            return type == typeof(DateTime);
        }
        public static bool IsNumber(this Type type)
        {
            // Only the exact primitive types count; char, bool, enums and nullable forms are not
            // numbers here.
            return type == typeof(byte)
                || type == typeof(sbyte)
                || type == typeof(float)
                || type == typeof(short)
                || type == typeof(int)
                || type == typeof(long)
                || type == typeof(ushort)
                || type == typeof(uint)
                || type == typeof(ulong)
                || type == typeof(decimal)
                || type == typeof(double);
        }

        public static bool IsNumberOrNullableNumber(this Type type)
        {
            // The nullable check must come first, because Nullable<int> itself would fail
            // IsNumber.
            if (type.IsNullableType())
            {
                return type.GetGenericArguments()[0].IsNumber();
            }
            else
            {
                return type.IsNumber();
            }
        }

        public static bool IsEnumOrNullableEnum(this Type type)
        {
            if (type.IsNullableType())
            {
                return type.GetGenericArguments()[0].IsEnum;
            }
            else
            {
                return type.IsEnum;
            }
        }

        public static bool IsNumber(this object value)
        {
            if (value == null)
                return false;
            return value.GetType().IsNumber();
        }

        public static bool IsNullableType(this Type type)
        {
            // True only for Nullable<T>, not for reference types that can hold null.
            return type != null && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>);
        }

        /// <summary>
        /// Counts the items of a non generic sequence.
        /// </summary>
        /// <param name="source">Sequence to count.</param>
        /// <returns>The number of items, or 0 if the sequence is null.</returns>
        public static int Count(this IEnumerable source)
        {
            // The ICollection check runs before the null check; a null source is not an
            // ICollection, so it still falls through and returns 0.
            if (source is ICollection)
                return ((ICollection)source).Count;
            if (source == null)
                return 0;

            int count = 0;
            IEnumerator enumerator = source.GetEnumerator();
            while (enumerator.MoveNext())
                count++;
            return count;
        }

        /// <summary>
        /// Verifies whether a sequence begins with the items of another sequence.
        /// </summary>
        /// <typeparam name="T">Type of the items.</typeparam>
        /// <param name="source">Sequence to verify.</param>
        /// <param name="prefix">Items expected at the beginning.</param>
        /// <returns>True if the source starts with the prefix.</returns>
        public static bool StartsWith<T>(this IEnumerable<T> source, IEnumerable<T> prefix)
        {
            IEnumerator<T> sourceEnumerator = source.GetEnumerator();
            IEnumerator<T> prefixEnumerator = prefix.GetEnumerator();
            while (prefixEnumerator.MoveNext())
            {
                if (!sourceEnumerator.MoveNext())
                    return false;
                // object.Equals treats two nulls as equal. An empty prefix always matches, and a
                // source shorter than the prefix fails.
                if (!object.Equals(prefixEnumerator.Current, sourceEnumerator.Current))
                    return false;
            }
            return true;
        }
    }
}
