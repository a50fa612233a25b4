/*
 * LoadAsync starts loading context menu items, and the result is reported either through
 * ItemsLoaded with the items or through ErrorLoadingItems with the exception.
 */
using System;

namespace NorbeTix.UI.Controls
{
	public interface IContextMenuItemsLoader
	{
		void LoadAsync();

		event Action<IContextMenuItemsLoader, Exception> ErrorLoadingItems;

		event Action<IContextMenuItemsLoader, ContextMenuItem[]> ItemsLoaded;
	}
}
