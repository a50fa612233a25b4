using System.Collections.Generic;
using System.Linq;

namespace NorbeTix.UI.Tree
{
	/// <summary>
	/// Walking the node models below a node.
	/// </summary>
	public static class SilverNodeModelExtenders
	{
		/// <summary>
		/// The nodes below the node (loaded so far, depth first; not the node itself) that are a T.
		/// </summary>
		public static IEnumerable<T> GetDescendants<T>(this ISilverNodeModel node)
		{
			if (node == null || node.Children == null)
				yield break;
			foreach (ISilverNodeModel child in node.Children.Nodes ?? new ISilverNodeModel[0])
			{
				if (child == null)
					continue;
				if (child is T)
					yield return (T)child;
				foreach (T below in child.GetDescendants<T>())
					yield return below;
			}
		}
	}
}
