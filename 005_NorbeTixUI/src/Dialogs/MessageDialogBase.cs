using System;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Themes;

namespace NorbeTix.UI.Dialogs
{
	/// <summary>
	/// A message with a row of buttons, shown in a dialog window. The button pressed becomes
	/// MessageDialogResult and closes the window; ClosedEvent then reports it.
	/// </summary>
	public class MessageDialogBase : UserControl
	{
		private readonly TextBlock messageText = new TextBlock();
		private readonly TextBlock iconText = new TextBlock();
		private readonly StackPanel buttonsPanel = new StackPanel();
		private MessageDialogButton buttons = MessageDialogButton.OK;
		private MessageDialogIcon icon = MessageDialogIcon.None;

		public MessageDialogBase()
		{
			this.messageText.TextWrapping = TextWrapping.Wrap;
			this.messageText.Margin = new Thickness(5);
			this.iconText.Margin = new Thickness(5);
			this.iconText.VerticalAlignment = VerticalAlignment.Top;
			this.buttonsPanel.Orientation = Orientation.Horizontal;
			this.buttonsPanel.HorizontalAlignment = HorizontalAlignment.Right;

			DockPanel body = new DockPanel();
			DockPanel.SetDock(this.iconText, Dock.Left);
			body.Children.Add(this.iconText);
			body.Children.Add(this.messageText);

			StackPanel root = new StackPanel { MinWidth = 250, MaxWidth = 600 };
			root.Children.Add(body);
			root.Children.Add(this.buttonsPanel);
			this.Content = root;

			this.Window = new SilverWindowBase(this) { LayerGroupId = KnownSilverLayerGroups.DialogLayers, CanResize = false, CanMaximize = false };
			this.Window.Closed += this.OnWindowClosed;
			this.UpdateButtons();
		}

		/// <summary>
		/// The window the dialog is shown in.
		/// </summary>
		public SilverWindowBase Window { get; protected set; }

		/// <summary>
		/// Called once with the pressed button after the window closed.
		/// </summary>
		public MessageDialogClosedEvent ClosedEvent { get; set; }

		public MessageDialogButton MessageDialogResult { get; set; }

		/// <summary>
		/// The title, shown on the window's frame.
		/// </summary>
		public string Title
		{
			get { return this.Window.Title; }
			set { this.Window.Title = value; }
		}

		public string Message
		{
			get { return this.messageText.Text; }
			set { this.messageText.Text = value; }
		}

		public MessageDialogIcon Icon
		{
			get { return this.icon; }
			set
			{
				this.icon = value;
				// The name of the value's first member (Warning, not its alias Exclamation).
				string name = System.Linq.Enumerable.FirstOrDefault(typeof(MessageDialogIcon).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static), f => (MessageDialogIcon)f.GetValue(null) == value)?.Name ?? value.ToString();
				ThemeManager.SetImageKey(this.iconText, value == MessageDialogIcon.None ? null : "MessageDialog" + name);
				this.iconText.Text = value == MessageDialogIcon.None ? string.Empty : name;
				this.iconText.Visibility = value == MessageDialogIcon.None ? Visibility.Collapsed : Visibility.Visible;
			}
		}

		/// <summary>
		/// The buttons offered, one per flag, in declaration order.
		/// </summary>
		public MessageDialogButton Buttons
		{
			get { return this.buttons; }
			set
			{
				this.buttons = value;
				this.UpdateButtons();
			}
		}

		public void Show()
		{
			this.Window.Show();
		}

		private void UpdateButtons()
		{
			this.buttonsPanel.Children.Clear();
			foreach (MessageDialogButton flag in Enum.GetValues(typeof(MessageDialogButton)))
			{
				if ((this.buttons & flag) != flag || ((int)flag & ((int)flag - 1)) != 0)
					continue;
				Button button = new Button { Content = flag.ToString(), Tag = flag, MinWidth = 52, Margin = new Thickness(5, 12, 5, 5) };
				ThemeManager.SetStyleKey(button, "Button2");
				button.Click += this.OnButtonClick;
				this.buttonsPanel.Children.Add(button);
			}
			// Until a button is pressed the result is the last offered one (Cancel or No where
			// offered), which closing the window by its close button answers.
			foreach (MessageDialogButton flag in Enum.GetValues(typeof(MessageDialogButton)))
			{
				if ((this.buttons & flag) == flag && ((int)flag & ((int)flag - 1)) == 0)
					this.MessageDialogResult = flag;
			}
		}

		private void OnButtonClick(object sender, RoutedEventArgs e)
		{
			this.MessageDialogResult = (MessageDialogButton)((Button)sender).Tag;
			this.Window.DialogResult = true;
		}

		private void OnWindowClosed(object sender, EventArgs e)
		{
			MessageDialogClosedEvent handler = this.ClosedEvent;
			if (handler != null)
				handler(this, new MessageDialogEventArgs(this.MessageDialogResult));
		}
	}
}
