/*
 * Adds a read-only selected flag to a tree node.
 */
namespace NorbeTix.UI.Tree
{
    public interface ISilverNodeSelectedModel : ISilverNodeModel
    {
        bool IsSelected { get; }
    }
}
