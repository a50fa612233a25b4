/*
 * Event signature raised when a tag message dialog closes.
 */
namespace NorbeTix.UI.Dialogs
{
	public delegate void TagMessageDialogClosedEvent(TagMessageDialogBase sender, MessageDialogEventArgs args);
}
