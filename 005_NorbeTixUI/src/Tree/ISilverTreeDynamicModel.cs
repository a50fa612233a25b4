/*
 * A tree model that raises events when nodes are added or removed.
 */
namespace NorbeTix.UI.Tree
{
    public interface ISilverTreeDynamicModel : ISilverTreeModel
    {
        event SilverTreeModelEventHandler NodeAdded;
        event SilverTreeModelEventHandler NodeRemoved;
    }
}
