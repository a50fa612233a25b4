/*
 * Tree node whose label is the item's label and whose children come from a new quick-add tree
 * model for that item.
 */
using NorbeTix.UI.Forms;
using NorbeTix.UI.Tree;
using DecisionsFramework.Utilities;

namespace Welnotec.Designers.Forms.QuickAdd
{
	public class QuickAddTreeNode : SilverNodeModelBase<QuickAddTreeModel>
	{
		public QuickAddTreeNode(IFormQuickAddItem rootItem)
			: base(new QuickAddTreeModel(rootItem))
		{
			this.Label = rootItem.Label;
		}
	}
}
