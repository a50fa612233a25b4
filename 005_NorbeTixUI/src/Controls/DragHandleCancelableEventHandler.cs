/*
 * Event signature for drag handle events whose arguments are cancelable.
 */
namespace NorbeTix.UI.Controls
{
	public delegate void DragHandleCancelableEventHandler(object sender, DragHandleCancelableEventArgs args);
}
