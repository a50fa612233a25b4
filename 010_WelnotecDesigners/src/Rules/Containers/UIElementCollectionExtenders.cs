using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Welnotec.Designers.Rules.Containers
{
    internal static class UIElementCollectionExtenders
    {
        /// <summary>
        /// Removes every element the predicate matches; returns how many were removed.
        /// </summary>
        internal static int RemoveAll(this UIElementCollection collection, Predicate<UIElement> match)
        {
            UIElement[] matched = collection.Cast<UIElement>().Where(e => match(e)).ToArray();
            foreach (UIElement element in matched)
                collection.Remove(element);
            return matched.Length;
        }
    }
}
