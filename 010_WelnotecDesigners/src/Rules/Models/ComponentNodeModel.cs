/*
 * A leaf tree node for a single rule step, whose child model is empty.
 */
using NorbeTix.UI.Tree;

namespace Welnotec.Designers.Rules.Models
{
	public class ComponentNodeModel : ComponentNodeBase<DummyTreeModel>
	{
        public ComponentNodeModel(IRuleStep step)
            : base(step, new DummyTreeModel())
        {
        }
	}
}
