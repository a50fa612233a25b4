using System;
using DecisionsFramework.SL;

namespace NorbeTix.UI.Dialogs
{
	/// <summary>
	/// Shows messages to the user. Every method may be called from any thread: the dialog is made
	/// and shown on the UI thread, and the shown dialog is returned.
	/// </summary>
	public class MessageDialog : MessageDialogBase
	{
		/// <summary>
		/// Null means not set. Reads then fall back to the application's name, or empty when there
		/// is no application.
		/// </summary>
		private static string applicationName;

		/// <summary>
		/// The default title of the dialogs: the application's name.
		/// </summary>
		public static string ApplicationName
		{
			get
			{
				if (applicationName != null)
					return applicationName;
				// Looked up again on every read until a name is set.
				Core.ISilverApplication app = SilverUtils.SilverApplication;
				return app == null ? string.Empty : app.ApplicationName;
			}
			set { applicationName = value; }
		}

		public static MessageDialog Show(string message)
		{
			// The short overloads use ApplicationName as the title, OK as the button, and no
			// closed callback.
			return Show(ApplicationName, message, MessageDialogButton.OK, MessageDialogIcon.None, null);
		}

		public static MessageDialog Show(string message, MessageDialogIcon icon)
		{
			return Show(ApplicationName, message, MessageDialogButton.OK, icon, null);
		}

		public static MessageDialog Show(string title, string message)
		{
			return Show(title, message, MessageDialogButton.OK, MessageDialogIcon.None, null);
		}

		public static MessageDialog Show(string title, string message, MessageDialogButton buttonType, MessageDialogIcon icon)
		{
			return Show(title, message, buttonType, icon, null);
		}

		public static MessageDialog Show(string title, string message, MessageDialogButton buttonSet, MessageDialogIcon icon, MessageDialogClosedEvent messageClosed)
		{
			MessageDialog dialog = null;
			// dialog is set only inside show. It is non-null on return only if show has run by
			// then, that is, inline or by the time Send returns.
			Action show = () =>
			{
				dialog = new MessageDialog { Title = title, Message = message, Buttons = buttonSet, Icon = icon, ClosedEvent = messageClosed };
				dialog.Show();
			};
			if (SilverDispatcher.IsOnUIThread)
				show();
			else
				SilverDispatcher.Send(show);
			return dialog;
		}

		public static MessageDialog Show(string title, string format, MessageDialogButton buttonSet, MessageDialogIcon icon, MessageDialogClosedEvent messageClosed, params object[] args)
		{
			// string.Format throws on a null format or on a placeholder with no matching argument.
			return Show(title, string.Format(format, args), buttonSet, icon, messageClosed);
		}

		public static MessageDialog Warn(string message)
		{
			return Show(ApplicationName, message, MessageDialogButton.OK, MessageDialogIcon.Warning, null);
		}

		public static MessageDialog Error(string message)
		{
			return Show(ApplicationName, message, MessageDialogButton.OK, MessageDialogIcon.Error, null);
		}

		public static MessageDialog Error(string title, string message)
		{
			return Show(title, message, MessageDialogButton.OK, MessageDialogIcon.Error, null);
		}

		public static MessageDialog Error(string title, string format, params object[] args)
		{
			return Error(title, string.Format(format, args));
		}

		public static MessageDialog Question(string message, MessageDialogButton buttonset, MessageDialogClosedEvent messageClosed)
		{
			return Show(ApplicationName, message, buttonset, MessageDialogIcon.Question, messageClosed);
		}

		public static MessageDialog Question(string title, string message, MessageDialogButton buttons, MessageDialogClosedEvent closed)
		{
			return Show(title, message, buttons, MessageDialogIcon.Question, closed);
		}

		/// <summary>
		/// As Question(title, message, buttons, closed); canClose false leaves the window without its close button, so
		/// only the buttons answer it.
		/// </summary>
		public static MessageDialog Question(string title, string message, MessageDialogButton buttons, MessageDialogClosedEvent closed, bool canClose)
		{
			MessageDialog dialog = Question(title, message, buttons, closed);
			// Window may be null, and CanClose is set only after the dialog has been shown.
			if (dialog.Window != null) dialog.Window.CanClose = canClose;
			return dialog;
		}
	}
}
