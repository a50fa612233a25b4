using System.Collections.Generic;

namespace NorbeTix.UI.Core.FormDesignerModel
{
	/// <summary>
	/// Walks a form's component tree.
	/// </summary>
	public static class SilverFormContainerExtensions
	{
		/// <summary>
		/// The container itself, then every component below it, depth first (children of nested
		/// containers included).
		/// </summary>
		public static IEnumerable<ISilverFormComponent> EnumerateChildrenAndSelf(this ISilverFormContainer container)
		{
			if (container == null)
				yield break;
			yield return container;
			if (container.Children == null)
				yield break;
			foreach (ISilverFormComponent child in container.Children)
			{
				ISilverFormContainer childContainer = child as ISilverFormContainer;
				if (childContainer == null)
				{
					yield return child;
					continue;
				}
				foreach (ISilverFormComponent c in childContainer.EnumerateChildrenAndSelf())
					yield return c;
			}
		}
	}
}
