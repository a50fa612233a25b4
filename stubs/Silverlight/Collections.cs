// Stands in for the generic collection interfaces of Silverlight's UIElementCollection (IList<UIElement>) and
// ItemCollection (IList<object>): WPF's are non-generic, so the LINQ operators callers use on them are given here.
using System.Collections.Generic;
using System.Linq;

namespace System.Windows.Controls
{
    /// <summary>
    /// Casts each WPF collection to its element type and hands the call to the LINQ operator of the
    /// same name, while Any reads IsEmpty. Silverlight's generic collections take every LINQ
    /// operator directly.
    /// </summary>
    public static class SilverlightCollectionExtensions
    {
        public static IEnumerable<UIElement> Where(this UIElementCollection items, Func<UIElement, bool> predicate)
        {
            return items.Cast<UIElement>().Where(predicate);
        }

        public static IEnumerable<TResult> Select<TResult>(this UIElementCollection items, Func<UIElement, TResult> selector)
        {
            return items.Cast<UIElement>().Select(selector);
        }

        public static UIElement FirstOrDefault(this UIElementCollection items, Func<UIElement, bool> predicate)
        {
            return items.Cast<UIElement>().FirstOrDefault(predicate);
        }

        public static int Count(this UIElementCollection items, Func<UIElement, bool> predicate)
        {
            return items.Cast<UIElement>().Count(predicate);
        }

        public static UIElement[] ToArray(this UIElementCollection items)
        {
            return items.Cast<UIElement>().ToArray();
        }

        public static IEnumerable<UIElement> Reverse(this UIElementCollection items)
        {
            return items.Cast<UIElement>().Reverse();
        }

        public static IEnumerable<object> Where(this ItemCollection items, Func<object, bool> predicate)
        {
            return items.Cast<object>().Where(predicate);
        }

        public static IEnumerable<TResult> Select<TResult>(this ItemCollection items, Func<object, TResult> selector)
        {
            return items.Cast<object>().Select(selector);
        }

        public static object FirstOrDefault(this ItemCollection items, Func<object, bool> predicate)
        {
            return items.Cast<object>().FirstOrDefault(predicate);
        }

        public static int Count(this ItemCollection items, Func<object, bool> predicate)
        {
            return items.Cast<object>().Count(predicate);
        }

        public static bool Any(this ItemCollection items)
        {
            return !items.IsEmpty;
        }

        public static object[] ToArray(this ItemCollection items)
        {
            return items.Cast<object>().ToArray();
        }
    }
}
