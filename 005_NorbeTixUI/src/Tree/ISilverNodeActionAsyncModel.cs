using NorbeTix.UI.Controls;

namespace NorbeTix.UI.Tree
{
	/// <summary>
	/// A node whose actions take a service call: the tree opens its menu at once with a
	/// placeholder, and Loader fills it in.
	/// </summary>
	public interface ISilverNodeActionAsyncModel : ISilverNodeActionModel
	{
		IContextMenuItemsLoader Loader { get; }
	}
}
