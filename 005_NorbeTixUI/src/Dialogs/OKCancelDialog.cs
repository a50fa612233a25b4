using System;
using System.Windows;
using NorbeTix.UI.Controls;

namespace NorbeTix.UI.Dialogs
{
	/// <summary>
	/// A dialog window holding a label, some content and OK / Cancel buttons (an OKCancelPanel).
	/// OK closes it with DialogResult true once IsAccepted and the content's validation agree;
	/// Cancel closes it with false.
	/// </summary>
	public class OKCancelDialog : SilverChildWindow, IPersistPopupSize
	{
		private readonly OKCancelPanel panel;

		public OKCancelDialog()
		{
			this.panel = new OKCancelPanel();
			this.panel.Window = this;
			// No dialog wires the panel's Copy Text (a string dialog that offers copying adds its own button).
			this.panel.CopyTextButton.Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// Sets the window title, the label above the content, and the content.
		/// </summary>
		public void SetupDialog(string title, string label, object content)
		{
			this.WindowTitle = title;
			this.panel.lbTitle.Text = label ?? string.Empty;
			this.panel.lbTitle.Visibility = string.IsNullOrEmpty(label) ? Visibility.Collapsed : Visibility.Visible;
			this.DialogContent = content;
		}

		/// <summary>
		/// As SetupDialog(title, label, content), with the OK button's text.
		/// </summary>
		public void SetupDialog(string title, string label, string okButtonText, object content)
		{
			this.SetupDialog(title, label, content);
			if (okButtonText != null)
				this.OKButtonText = okButtonText;
		}

		/// <summary>
		/// As SetupDialog(title, label, content); the window opens at size and keeps its size under
		/// windowId.
		/// </summary>
		public void SetupDialog(string title, string label, object content, string windowId, Size size)
		{
			this.SetupDialog(title, label, content);
			this.WindowId = windowId;
			this.DefaultWindowSize = size;
		}

		/// <summary>
		/// A dialog asking the message, with OK only.
		/// </summary>
		public static OKCancelDialog SetupDialog(string title, string message)
		{
			OKCancelDialog dialog = CreateMessageDialog(title, message);
			dialog.panel.CancelButton.Visibility = Visibility.Collapsed;
			return dialog;
		}

		/// <summary>
		/// A dialog asking the message, with the OK and Cancel buttons' texts (null keeps the
		/// default text).
		/// </summary>
		public static OKCancelDialog SetupDialog(string title, string message, string okText, string cancelText)
		{
			OKCancelDialog dialog = CreateMessageDialog(title, message);
			if (okText != null)
				dialog.OKButtonText = okText;
			if (cancelText != null)
				dialog.CancelButtonText = cancelText;
			return dialog;
		}

		private static OKCancelDialog CreateMessageDialog(string title, string message)
		{
			OKCancelDialog dialog = new OKCancelDialog();
			dialog.SetupDialog(title, null, new System.Windows.Controls.TextBlock { Text = message ?? string.Empty, TextWrapping = TextWrapping.Wrap, MaxWidth = 400, Margin = new Thickness(8) });
			return dialog;
		}

		/// <summary>
		/// The key the window keeps its size under (null: none).
		/// </summary>
		public string WindowId { get; set; }

		public object DialogContent
		{
			get { return this.panel.DialogContent; }
			set { this.panel.DialogContent = value; }
		}

		public object OKButtonText
		{
			get { return this.panel.OKButton.Content; }
			set { this.panel.OKButton.Content = value; }
		}

		public object CancelButtonText
		{
			get { return this.panel.CancelButton.Content; }
			set { this.panel.CancelButton.Content = value; }
		}

		public bool IsOkButtonEnabled
		{
			get { return this.panel.OKButton.IsEnabled; }
			set { this.panel.OKButton.IsEnabled = value; }
		}

		/// <summary>
		/// Confirms the dialog as the OK button does (e.g. on Enter in its content).
		/// </summary>
		protected void DialogConfirmed()
		{
			this.panel.AcceptDialog();
		}

		/// <summary>
		/// Asked when OK is pressed; a dialog that returns false stays open.
		/// </summary>
		public virtual bool IsAccepted()
		{
			return true;
		}
	}
}
