using System;

namespace NorbeTix.UI.Tree
{
	/// <summary>
	/// A node added to or removed from a tree model, with its position among its siblings.
	/// </summary>
	public class SilverTreeModelEventArgs : EventArgs
	{
		public SilverTreeModelEventArgs(ISilverNodeModel node, int index)
		{
			this.Node = node;
			this.Index = index;
		}

		public ISilverNodeModel Node { get; private set; }

		public int Index { get; private set; }
	}
}
