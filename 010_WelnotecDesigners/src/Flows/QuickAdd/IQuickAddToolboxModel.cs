/*
 * Flow quick-add toolbox model that exposes a display label and a tree root, and accepts context
 * updates.
 */
using NorbeTix.UI.Tree;

namespace Welnotec.Designers.Flows.QuickAdd
{
    public interface IQuickAddToolboxModel
    {
        string DisplayLabel { get; }
        ISilverNodeModel RootTreeNode { get; }
        void ContextUpdated(FlowQuickAddContext context);
    }
}
