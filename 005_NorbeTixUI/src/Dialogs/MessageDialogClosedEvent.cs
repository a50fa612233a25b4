/*
 * Event signature raised when a message dialog closes.
 */
namespace NorbeTix.UI.Dialogs
{
	public delegate void MessageDialogClosedEvent(MessageDialogBase sender, MessageDialogEventArgs args);
}
