using System;
using NorbeTix.UI.Tree;

namespace NorbeTix.UI.Controls.Timber
{
	/// <summary>
	/// A tree node event: the node view, its model and the tree.
	/// </summary>
	public class SilverTreeNodeEventArgs : EventArgs
	{
		public SilverTreeNodeEventArgs()
		{
		}

		public SilverTreeNodeEventArgs(SilverTree tree, SilverNode node)
		{
			this.Tree = tree;
			this.Node = node;
		}

		public SilverTree Tree { get; set; }

		public SilverNode Node { get; set; }

		public ISilverNodeModel NodeModel
		{
			get { return this.Node == null ? null : this.Node.NodeData as ISilverNodeModel; }
		}
	}
}
