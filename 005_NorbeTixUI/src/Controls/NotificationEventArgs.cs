using System;

namespace NorbeTix.UI.Controls
{
	/// <summary>
	/// Carries a notification message to its handlers.
	/// </summary>
	public class NotificationEventArgs : EventArgs
	{
		public NotificationEventArgs(string message)
		{
			this.Message = message;
		}

		public string Message { get; private set; }
	}
}
