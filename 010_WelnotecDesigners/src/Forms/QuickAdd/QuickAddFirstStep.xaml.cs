/*
 * Opens the quick-add wizard with a tree built from the handler's root quick-add item. The tree's
 * nodes load through the quick-add tree model.
 */
using System;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Tree;

namespace Welnotec.Designers.Forms.QuickAdd
{
	public class QuickAddFirstStep : TreeStepBase
	{
		private IFormQuickAddHandler handler;
		private FormQuickAddContext context;

		public QuickAddFirstStep(IFormQuickAddHandler handler, FormQuickAddContext context)
			: base(context)
		{
			if (handler == null)
				throw new ArgumentNullException("handler");

			if (context == null)
				throw new ArgumentNullException("context");

			this.handler = handler;
			this.context = context;

			// The root item is wrapped in a tree node, so the tree shows its sub-items as the top
			// level.
			this.Tree.RootModelNode = new QuickAddTreeNode(handler.RootQuickAddItem);
		}
	}
}
