using System;

namespace NorbeTix.UI.Dialogs
{
	/// <summary>
	/// The button that closed a message dialog.
	/// </summary>
	public class MessageDialogEventArgs : EventArgs
	{
		public MessageDialogEventArgs(MessageDialogButton messageDialogResult)
		{
			this.MessageDialogResult = messageDialogResult;
		}

		public MessageDialogButton MessageDialogResult { get; private set; }
	}
}
