/*
 * A tree node model that exposes a label for navigation.
 */
using NorbeTix.UI.Tree;

namespace Welnotec.Designers.Common.Mapping.Models
{
    public interface ISilverNavigableNode : ISilverNodeModel
    {
        string NodeLabel { get; }
    }
}
