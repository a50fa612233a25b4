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
	public class OKCancelDialog : SilverChildWindow
	{
		private readonly OKCancelPanel panel;

		public OKCancelDialog()
		{
			this.panel = new OKCancelPanel();
			this.panel.Window = this;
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
		/// Asked when OK is pressed; a dialog that returns false stays open.
		/// </summary>
		public virtual bool IsAccepted()
		{
			return true;
		}
	}
}
