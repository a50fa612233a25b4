using System;
using System.Windows.Threading;
using DecisionsFramework.ServiceLayer.Actions;

namespace NorbeTix.UI.Dialogs
{
	/// <summary>
	/// Asks the user to confirm before running something that needs a user action of its own
	/// (such as opening a save-file dialog, which is refused outside a click). The confirmed work
	/// runs inside the click on OK; Cancel or closing the window skips it.
	/// </summary>
	public class ConfirmActionDialog : MessageDialogBase
	{
		private Action confirmedAction;

		public ConfirmActionDialog()
		{
			this.Buttons = MessageDialogButton.OKCancel;
			this.ClosedEvent = this.OnClosed;
		}

		/// <summary>
		/// A dialog that asks to confirm the given action, titled with its name.
		/// </summary>
		public static ConfirmActionDialog Build(BaseActionType action)
		{
			string name = action == null ? null : action.Name;
			return new ConfirmActionDialog { Title = name, Message = string.IsNullOrEmpty(name) ? "Continue?" : name };
		}

		/// <summary>
		/// Shows the dialog and returns at once; action runs when the user confirms.
		/// </summary>
		public void ShowAction(Action action)
		{
			this.confirmedAction = action;
			this.Show();
		}

		/// <summary>
		/// Shows the dialog and waits until it closes: the result of action when the user
		/// confirmed (action runs inside the click), else null.
		/// </summary>
		public bool? Show(Func<bool?> action)
		{
			bool? result = null;
			DispatcherFrame frame = new DispatcherFrame();
			this.Window.Closed += (s, e) => frame.Continue = false;
			this.ShowAction(() => result = action == null ? null : action());
			if (this.Window.IsShown)
				Dispatcher.PushFrame(frame);
			return result;
		}

		private void OnClosed(MessageDialogBase sender, MessageDialogEventArgs args)
		{
			Action action = this.confirmedAction;
			this.confirmedAction = null;
			if (action != null && this.Window.DialogResult == true && this.MessageDialogResult == MessageDialogButton.OK)
				action();
		}
	}
}
