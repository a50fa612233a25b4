/*
 * Event signature for drag events in the silver tree, with SilverTreeDragEventArgs.
 */
namespace NorbeTix.UI.Controls.Timber
{
	public delegate void SilverTreeDragEventHandler(object sender, SilverTreeDragEventArgs args);
}
