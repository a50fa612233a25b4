/*
 * Tree node models for the quick-add tree, each wrapping its own QuickAddRootTreeModel built from
 * a context getter; disposing a node disposes that model. The root passes each context update on
 * to every descendant that implements IQuickAddContextAwareNode.
 */
using System;
using NorbeTix.UI.Tree;
using System.Windows.Controls;

namespace Welnotec.Designers.Flows.QuickAdd
{
    public class QuickAddRootNodeModel : SilverNodeModelBase<QuickAddRootTreeModel>, IDisposable, IQuickAddContextAwareNode
    {
        public QuickAddRootNodeModel(Func<FlowQuickAddContext> contextGetter) :
            base(new QuickAddRootTreeModel(contextGetter, null, QuickAddNodeModelType.Root))
        { }

        public void Dispose()
        {
            Model.Dispose();
        }

        public void ContextUpdated(FlowQuickAddContext context)
        {
            // Each opted-in descendant receives the same context instance.
            foreach (IQuickAddContextAwareNode node in this.GetDescendants<IQuickAddContextAwareNode>())
            {
                node.ContextUpdated(context);
            }
        }
    }

    public class QuickAddNodeModel : SilverNodeModelBase<QuickAddRootTreeModel>, IDisposable
    {
        public QuickAddNodeModel(Func<FlowQuickAddContext> contextGetter, ISilverNodeModel wrappedNode, QuickAddNodeModelType type, string label) : 
            base(new QuickAddRootTreeModel(contextGetter, wrappedNode, type))
        {
            Label = label;
        }

        public void Dispose()
        {
            Model.Dispose();
        }
    }
}
