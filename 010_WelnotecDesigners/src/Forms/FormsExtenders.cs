using System.Collections.Generic;
using System.Linq;
using System.Windows;
using NorbeTix.UI.Core.FormDesignerModel;

namespace Welnotec.Designers.Forms
{
    /// <summary>
    /// Helpers the form designer and the form runtime use on lists and components.
    /// </summary>
    public static class FormsExtenders
    {
        /// <summary>
        /// Joins a sequence of arrays into one sequence; null arrays add nothing.
        /// </summary>
        public static IEnumerable<T> ExpandLists<T>(this IEnumerable<T[]> lists)
        {
            return (lists ?? Enumerable.Empty<T[]>()).SelectMany(list => list ?? new T[0]);
        }

        /// <summary>
        /// True when the component and every container it sits in are visible.
        /// </summary>
        public static bool IsFormComponentVisible(this ISilverFormComponent component)
        {
            for (ISilverFormComponent current = component; current != null; current = current.Container)
            {
                UIElement element = current as UIElement;
                if (element != null && element.Visibility != Visibility.Visible)
                    return false;
            }
            return component != null;
        }
    }
}
