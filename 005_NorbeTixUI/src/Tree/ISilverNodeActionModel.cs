/*
 * Lets a tree node offer context menu items, with HasActions as a quick check.
 */
using NorbeTix.UI.Controls;

namespace NorbeTix.UI.Tree
{
    public interface ISilverNodeActionModel
    {
        bool HasActions { get; }

        ContextMenuItem[] GetActions();
    }
}
