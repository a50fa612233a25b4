/*
 * A menu item that holds an IContextMenuItemsLoader and, when LoadAsync is called, starts loading
 * and forwards the loaded items or the error through its own internal events, with itself as the
 * sender. Its handlers on the loader are removed as soon as a result or an error arrives.
 */
using System;
using System.Windows.Controls;

namespace NorbeTix.UI.Controls
{
	/// <summary>
	/// This kind of item is replaced by actual items generated via a loader
	/// once the loader "has them ready".
	/// </summary>
	public sealed class ContextMenuPlaceholderItem
		: ContextMenuItem
	{
		private IContextMenuItemsLoader loader = null;
		/// <summary>
		/// Null means LoadAsync has not run yet; this field is never cleared, so each placeholder
		/// starts at most one load.
		/// </summary>
		private bool? isLoading = null;

		public ContextMenuPlaceholderItem(IContextMenuItemsLoader loader, string label)
			: base(label)
		{
			if (loader == null) throw new System.ArgumentNullException("loader");
			this.loader = loader;

		}

		public bool IsLoading
		{
			get { return isLoading ?? false; }
		}

		internal void LoadAsync()
		{
			if (this.isLoading != null) return;

			this.isLoading = true;
			// IsLoading is raised before the loader starts, so bindings show the loading state
			// even if results arrive at once.
			this.OnPropertyChanged("IsLoading");
			loader.ItemsLoaded += new Action<IContextMenuItemsLoader, ContextMenuItem[]>(OnItemsLoaded);
			loader.ErrorLoadingItems += new Action<IContextMenuItemsLoader, Exception>(OnErrorLoadingItems);
			loader.LoadAsync();
		}

		private void OnErrorLoadingItems(IContextMenuItemsLoader source, Exception error)
		{
			// Events raised by any loader other than this item's own are ignored.
			if (source != this.loader) return;
			// The handlers are removed before the event is forwarded, so only the first result or
			// error is handled.
			UnsubscribeFromLoader();
			if (this.ErrorLoadingItems != null) this.ErrorLoadingItems(this, error);
		}

		private void OnItemsLoaded(IContextMenuItemsLoader source, ContextMenuItem[] items)
		{
			if (source != this.loader) return;
			UnsubscribeFromLoader();
			if (this.ItemsLoaded != null) this.ItemsLoaded(this, items);
		}

		private void UnsubscribeFromLoader()
		{
			loader.ItemsLoaded -= new Action<IContextMenuItemsLoader, ContextMenuItem[]>(OnItemsLoaded);
			loader.ErrorLoadingItems -= new Action<IContextMenuItemsLoader, Exception>(OnErrorLoadingItems);
		}

		internal event Action<ContextMenuPlaceholderItem, Exception> ErrorLoadingItems;

		internal event Action<ContextMenuPlaceholderItem, ContextMenuItem[]> ItemsLoaded;
	}
}
