/*
 * Tree leaf for a quick-add item that runs an action right away instead of opening a wizard step.
 */
using System;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Tree;
using DecisionsFramework.Utilities;

namespace Welnotec.Designers.Forms.QuickAdd
{
	public class QuickAddTreeLeafActionNode : SilverNodeModelBase<DummyTreeModel>, IQuickAddActionNode
	{
		private IFormQuickAddActionItem item;

		public QuickAddTreeLeafActionNode(IFormQuickAddActionItem item)
			: base(new DummyTreeModel())
		{
			this.Label = item.Label;
			this.item = item;
		}

		public void PerformAction(FormQuickAddContext context, Action successCallback)
		{
			// The callback runs only after Execute returns. If Execute throws, it is not called.
			this.item.Execute(context);

			if (successCallback != null)
				successCallback();
		}
	}
}
