/*
 * Tree node model that carries a rule item.
 */
using NorbeTix.UI.Tree;

namespace Welnotec.Designers.Rules.Models
{
    public interface IComponentNode : ISilverNodeModel
    {
        IRuleItem Item { get; }
    }
}
