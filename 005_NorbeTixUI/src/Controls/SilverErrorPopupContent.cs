/*
 * Builds the error popup's body in code: a dock panel with the Copy and Email buttons docked at
 * the bottom and the read-only details box filling the rest. Both buttons start collapsed. Setting
 * a handler property stores the delegate and shows its button, and setting it to null hides the
 * button again. Each click calls whatever handler is stored at that moment.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace NorbeTix.UI.Controls
{
	/// <summary>
	/// The body of an error popup: the error's details in a read-only box, and Copy / Email
	/// buttons that run the handlers the host sets (a button shows only while it has a handler).
	/// </summary>
	public class SilverErrorPopupContent : ContentControl
	{
		/// <summary>
		/// Above 300 units of height the text scrolls instead of growing the popup, which keeps
		/// long error texts in bounds.
		/// </summary>
		private readonly TextBox detailsBox = new TextBox { IsReadOnly = true, TextWrapping = TextWrapping.Wrap, MaxHeight = 300, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
		private readonly Button copyButton = new Button { Content = "Copy", MinWidth = 60, Margin = new Thickness(4), Visibility = Visibility.Collapsed };
		private readonly Button emailButton = new Button { Content = "Email", MinWidth = 60, Margin = new Thickness(4), Visibility = Visibility.Collapsed };
		private Action copyActionHandler;
		private Action emailActionHandler;

		public SilverErrorPopupContent()
		{
			StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
			buttons.Children.Add(copyButton);
			buttons.Children.Add(emailButton);
			DockPanel panel = new DockPanel();
			DockPanel.SetDock(buttons, Dock.Bottom);
			panel.Children.Add(buttons);
			// Added last, the details box takes all room the docked buttons leave, since a
			// DockPanel fills its last child by default.
			panel.Children.Add(detailsBox);
			Content = panel;
			// The field is read at click time, so a later setter call takes effect without
			// re-subscribing.
			copyButton.Click += (s, e) => { if (copyActionHandler != null) copyActionHandler(); };
			emailButton.Click += (s, e) => { if (emailActionHandler != null) emailActionHandler(); };
		}

		public string Details
		{
			get { return detailsBox.Text; }
			// Null is stored as empty text.
			set { detailsBox.Text = value ?? string.Empty; }
		}

		public Action CopyActionHandler
		{
			get { return copyActionHandler; }
			set
			{
				copyActionHandler = value;
				copyButton.Visibility = value == null ? Visibility.Collapsed : Visibility.Visible;
			}
		}

		public Action EmailActionHandler
		{
			get { return emailActionHandler; }
			set
			{
				emailActionHandler = value;
				emailButton.Visibility = value == null ? Visibility.Collapsed : Visibility.Visible;
			}
		}
	}
}
