/*
 * Gives form designer code a provider lookup that forwards to ProviderHelper, plus two lazy
 * depth-first walks over a component tree. EnumerateChildrenAndSelf yields the component and then
 * hands off to EnumerateChildren, which yields each child before descending into it when it is
 * itself a container.
 */
#region Imports

using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI.Core.FormDesignerModel;
using Welnotec.Controls;
using Welnotec.Editors;
using NorbeTix.UI.Core;

#endregion

namespace Welnotec.Designers.Forms
{
    public static class Extenders
    {
        /// <summary>
        /// Forms code calls Extenders.GetProvidedStuff from inside this namespace, where this class
        /// hides NorbeTix.UI.Providers.Extenders; the lookup is the same.
        /// </summary>
        public static T GetProvidedStuff<T>(DependencyObject source)
        {
            return NorbeTix.UI.Providers.ProviderHelper.GetProvidedStuff<T>(source);
        }

        /// <summary>
        /// Recursively enumerates all children of the container
        /// </summary>
        public static IEnumerable<ISilverFormComponent> EnumerateChildren(
            this ISilverFormContainer container)
        {
            // A null container gives an empty sequence instead of throwing.
            if (container == null)
            {
                yield break;
            }

            foreach (ISilverFormComponent child in container.Children)
            {
                yield return child;

                // The recursion runs after the child is yielded, so every parent comes before its
                // descendants.
                if (child is ISilverFormContainer)
                    foreach (ISilverFormComponent innerChild in ((ISilverFormContainer)child).EnumerateChildren())
                        yield return innerChild;
            }
        }

        public static IEnumerable<ISilverFormComponent> EnumerateChildrenAndSelf(this ISilverFormComponent component)
        {
            if (component == null)
            {
                yield break;
            }

            yield return component;

            ISilverFormContainer container = component as ISilverFormContainer;

            // A component that is not a container ends the sequence after itself.
            if (container == null)
            {
                yield break;
            }

            // Example: form F holds panel P, which holds button B, and then label L; the order is
            // F, P, B, L.
            foreach (ISilverFormComponent child in container.EnumerateChildren())
            {
                yield return child;
            }
        }
    }
}
