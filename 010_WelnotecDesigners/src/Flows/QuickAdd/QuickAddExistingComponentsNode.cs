/*
 * Tree node labelled "Steps In This Flow", whose children come from a
 * QuickAddExistingComponentsTree built for the designer and the originating step. Context changes
 * are passed straight to that tree model.
 */
using NorbeTix.UI.Tree;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.Design.Flow.CoreSteps;

namespace Welnotec.Designers.Flows.QuickAdd {
    public class QuickAddExistingComponentsNode : SilverNodeModelBase<QuickAddExistingComponentsTree>, IQuickAddContextAwareNode {
        public QuickAddExistingComponentsNode(FlowDesignerContent designer, string fromStepId)
            : base(new QuickAddExistingComponentsTree(designer, fromStepId)) {
            Label = "Steps In This Flow";
        }

        public void ContextUpdated(FlowQuickAddContext context) {
            this.Model.ContextUpdated(context);
        }
    }
}
