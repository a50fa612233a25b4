/*
 * Adds a read-only expanded flag to a tree node.
 */
namespace NorbeTix.UI.Tree
{
    public interface ISilverNodeExpandedModel : ISilverNodeModel
    {
        bool IsExpanded { get; }
    }
}
