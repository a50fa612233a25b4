/*
 * Event signature for drag handle events with plain, non-cancelable arguments.
 */
namespace NorbeTix.UI.Controls
{
	public delegate void DragHandleEventHandler(object sender, DragHandleEventArgs args);
}
