using System;

namespace NorbeTix.UI.Controls
{
	/// <summary>
	/// Raised when a context menu closes; SelectedItem is the item picked, or null.
	/// </summary>
	public class ContextMenuHiddenEventArgs : EventArgs
	{
		public ContextMenuHiddenEventArgs(ContextMenuItem selectedItem)
		{
			this.SelectedItem = selectedItem;
		}

		public ContextMenuItem SelectedItem { get; private set; }
	}
}
