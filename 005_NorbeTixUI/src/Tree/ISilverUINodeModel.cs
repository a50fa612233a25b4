/*
 * Lets a node receive the UI element that displays it.
 */
using System.Windows;

namespace NorbeTix.UI.Tree
{
    public interface ISilverUINodeModel
    {
        void SetView(UIElement element);
    }
}
