/*
 * Form toolbox node that names a class and creates its framework element within a context.
 */
using System.Windows;
using NorbeTix.UI.Contexts;

namespace Welnotec.Designers.Forms.Toolbox
{
    public interface ISilverFormToolboxNode
    {
        string ClassName { get; }

        FrameworkElement CreateElement(ISilverContext context);
    }
}
