/*
 * Marks a node that reports an integer Level.
 */
using NorbeTix.UI.Tree;

namespace Welnotec.Designers.Common.Mapping.Models
{
    public interface ISilverLevelAwareNode
    {
        int Level { get; }
    }
}
