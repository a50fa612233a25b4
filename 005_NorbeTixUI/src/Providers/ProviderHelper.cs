/*
 * Finds an object of type T for a UI element by walking up its ancestors. At each step the element
 * itself, an IProvider<T> or an IProviderContainer holding T can answer. The logical tree is
 * searched first, then the visual tree, then the element's form surface. It returns default(T) if
 * nothing is found.
 */
using System.Windows;
using System.Windows.Media;

namespace NorbeTix.UI.Providers
{
    public static class Extenders
    {
        public static T GetProvidedStuff<T>(this DependencyObject source)
        {
            return ProviderHelper.GetProvidedStuff<T>(source);
        }
    }

    public static class ProviderHelper
    {
        /// <summary>
        /// The first match wins, so a nearer ancestor shadows providers further up.
        /// </summary>
        public static T GetProvidedStuff<T>(DependencyObject source)
        {
            FrameworkElement currentElement = source as FrameworkElement;
            // This loop follows the Parent property, so it stops at the first ancestor that is not
            // a FrameworkElement.
            while (currentElement != null)
            {
                // An element that is itself a T is returned before its provider interfaces are
                // asked.
                if (currentElement is T)
                    return (T)(currentElement as object);

                if (currentElement is IProvider<T>)
                    return (currentElement as IProvider<T>).GetProvidedStuff();

                if (currentElement is IProviderContainer)
                {
                    // See if the container has objects for this type
                    var type = typeof(T);
                    var container = (IProviderContainer)currentElement;
                    if (container.HasProvidedObject(type))
                        return container.GetProvidedObject<T>();
                }

                // Go up the visual tree
                currentElement = currentElement.Parent as FrameworkElement;
            }

            // Nothing found in the tree, use the nasty VisualTreeHelper
            DependencyObject current = source as DependencyObject;

            // This loop starts again at source and climbs with VisualTreeHelper. It can reach
            // parents that the Parent chain missed, such as elements inside templates.
            while (current != null)
            {
                if (current is T)
                    return (T)(current as object);

                if (current is IProvider<T>)
                    return (current as IProvider<T>).GetProvidedStuff();

                if (current is IProviderContainer)
                {
                    // See if the container has objects for this type
                    var type = typeof(T);
                    var container = (IProviderContainer)current;
                    if (container.HasProvidedObject(type))
                        return container.GetProvidedObject<T>();
                }

                // Go up the visual tree
                current = VisualTreeHelper.GetParent(current);
            }

            // Form components may sit outside both trees, so the search restarts from their
            // surface. That call runs this whole lookup again.
            if (source is Core.FormDesignerModel.ISilverFormComponent)
            {
                var surface = ((Core.FormDesignerModel.ISilverFormComponent)source).Surface;
                if (surface != null && surface is DependencyObject)
                    return ((DependencyObject)surface).GetProvidedStuff<T>();
            }

            // For reference types this is null, so callers must check the result.
            return default(T);
        }
    }
}
