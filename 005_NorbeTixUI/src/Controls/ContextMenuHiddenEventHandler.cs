namespace NorbeTix.UI.Controls
{
	/// <summary>
	/// Handles the hiding of a context menu
	/// </summary>
	public delegate void ContextMenuHiddenEventHandler(ContextMenuView menu, ContextMenuHiddenEventArgs args);
}
