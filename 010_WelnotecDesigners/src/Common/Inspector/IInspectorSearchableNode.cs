/*
 * A tree node model that a search string can match and that can be cloned.
 */
using NorbeTix.UI.Tree;

namespace Welnotec.Designers.Common.Inspector
{
    public interface IInspectorSearchableNode : ISilverNodeModel
    {
        bool IsMatch(string searchString);
        new ISilverNodeModel Clone();
    }
}
