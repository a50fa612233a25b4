using NorbeTix.UI.Core;

namespace NorbeTix.UI.Tree
{
	/// <summary>
	/// The child model of a leaf node: a tree with no nodes.
	/// </summary>
	public class DummyTreeModel : ISilverTreeModel
	{
		private static readonly ISilverNodeModel[] none = new ISilverNodeModel[0];

		public ISilverNodeModel[] Nodes
		{
			get { return none; }
		}
	}
}
