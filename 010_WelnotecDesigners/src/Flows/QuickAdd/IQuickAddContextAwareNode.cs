/*
 * Tree node model that is told when the flow quick-add context changes.
 */
using NorbeTix.UI.Tree;

namespace Welnotec.Designers.Flows.QuickAdd
{
    public interface IQuickAddContextAwareNode : ISilverNodeModel
    {
        void ContextUpdated(FlowQuickAddContext context);
    }
}
