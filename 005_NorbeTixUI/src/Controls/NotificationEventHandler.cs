/*
 * Event signature for notifications, with the details carried in NotificationEventArgs.
 */
namespace NorbeTix.UI.Controls
{
	public delegate void NotificationEventHandler(object sender, NotificationEventArgs e);
}
