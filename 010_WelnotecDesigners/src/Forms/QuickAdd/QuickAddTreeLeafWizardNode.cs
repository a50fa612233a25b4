/*
 * Tree leaf for a quick-add item that opens its own mini-wizard step.
 */
using NorbeTix.UI.Controls.MiniWizard;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Tree;
using DecisionsFramework.Utilities;

namespace Welnotec.Designers.Forms.QuickAdd
{
	public class QuickAddTreeLeafWizardNode : SilverNodeModelBase<DummyTreeModel>, IQuickAddWizardStepNode
	{
		private IFormQuickAddWizardItem item;

		public QuickAddTreeLeafWizardNode(IFormQuickAddWizardItem item)
			: base(new DummyTreeModel())
		{
			this.Label = item.Label;
			this.item = item;
		}

		public IMiniWizardStep GetStep(FormQuickAddContext context)
		{
			// A new step is requested from the item on each call, using the given context.
			return this.item.GetStep(context);
		}
	}
}
