using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Controls.Layers;

namespace NorbeTix.UI.Controls
{
	/// <summary>
	/// A dialog written as a control: Show puts it in a window layer, setting DialogResult or
	/// calling Close takes it away. Closing may be cancelled; Closed follows. The window that
	/// shows it exists from the start, so a dialog can set it up (style, layout) in its constructor.
	/// </summary>
	public class SilverChildWindow : ContentControl, INotifyPropertyChanged, ISilverWindow
	{
		/// <summary>
		/// The window layer that shows this dialog (its content is the dialog).
		/// </summary>
		protected SilverWindowBase window;
		private bool? dialogResult;

		public SilverChildWindow()
		{
			this.CanResize = true;
			this.CanMaximize = true;
			this.CanClose = true;
			this.HasCloseButton = true;
			this.window = new SilverWindow(this);
			this.window.Closing += this.OnWindowClosing;
			this.window.Closed += this.OnWindowClosed;
			this.window.AfterShow += this.OnWindowShown;
		}

		public static readonly DependencyProperty WindowTitleProperty = DependencyProperty.Register("WindowTitle", typeof(object), typeof(SilverChildWindow), new PropertyMetadata(null, OnWindowTitleChanged));

		/// <summary>
		/// The title shown on the window.
		/// </summary>
		public object WindowTitle
		{
			get { return this.GetValue(WindowTitleProperty); }
			set { this.SetValue(WindowTitleProperty, value); }
		}

		/// <summary>
		/// Same as WindowTitle, as text.
		/// </summary>
		public string Title
		{
			get { return this.WindowTitle == null ? null : this.WindowTitle.ToString(); }
			set { this.WindowTitle = value; }
		}

		private static void OnWindowTitleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SilverChildWindow w = (SilverChildWindow)d;
			if (w.window != null)
				w.window.Title = w.Title;
		}

		/// <summary>
		/// The size the window opens with (when the dialog sets no size of its own).
		/// </summary>
		public Size DefaultWindowSize { get; set; }

		public bool CanResize { get; set; }
		public bool CanMaximize { get; set; }
		public bool CanClose { get; set; }
		public bool HasCloseButton { get; set; }

		/// <summary>
		/// Whether the user may move the window.
		/// </summary>
		public bool CanMove { get; set; }

		public bool IsOpen
		{
			get { return this.window != null && this.window.IsShown; }
		}

		/// <summary>
		/// Setting a result closes the window.
		/// </summary>
		public bool? DialogResult
		{
			get { return this.dialogResult; }
			set
			{
				this.dialogResult = value;
				if (value.HasValue)
					this.Close(value);
			}
		}

		/// <summary>
		/// True when the dialog was closed with a true result (OK, or Close(true)).
		/// </summary>
		public bool IsConfirmed
		{
			get { return this.dialogResult == true; }
		}

		public event EventHandler<CancelEventArgs> Closing;

		public event EventHandler Closed;

		/// <summary>
		/// Raised once the window is shown.
		/// </summary>
		public event EventHandler Opened;

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Shows the dialog in a window layer.
		/// </summary>
		public virtual void Show()
		{
			if (this.IsOpen)
				return;
			if (double.IsNaN(this.Width) && this.DefaultWindowSize.Width > 0)
				this.Width = this.DefaultWindowSize.Width;
			if (double.IsNaN(this.Height) && this.DefaultWindowSize.Height > 0)
				this.Height = this.DefaultWindowSize.Height;
			this.dialogResult = null;
			this.window.DialogResult = null;
			this.window.Title = this.Title;
			this.window.CanResize = this.CanResize;
			this.window.CanMaximize = this.CanMaximize;
			this.window.CanClose = this.CanClose && this.HasCloseButton;
			this.window.LayerGroupId = KnownSilverLayerGroups.DialogLayers;
			this.window.CanMove = this.CanMove;
			this.window.Show();
		}

		/// <summary>
		/// Closes the dialog unless a Closing handler cancels.
		/// </summary>
		public void Close()
		{
			if (this.window != null)
				this.window.Close();
		}

		/// <summary>
		/// Closes the dialog with the result (null: without an outcome) unless a Closing handler
		/// cancels.
		/// </summary>
		public void Close(bool? dialogResult)
		{
			this.dialogResult = dialogResult;
			if (this.window != null)
				this.window.Close(dialogResult);
		}

		private void OnWindowShown(object sender, SilverLayerEventArgs e)
		{
			// As Silverlight's child window, the dialog takes the keyboard (its Escape and Enter keys) when it opens.
			this.Dispatcher.BeginInvoke(new Action(() => { if (!this.IsKeyboardFocusWithin) this.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.First)); }), System.Windows.Threading.DispatcherPriority.Loaded);
			this.OnOpened(EventArgs.Empty);
		}

		private void OnWindowClosing(object sender, SilverLayerCancelableEventArgs args)
		{
			CancelEventArgs e = new CancelEventArgs();
			this.OnClosing(e);
			args.Cancel = e.Cancel;
			if (e.Cancel)
			{
				// The dialog stays open, so it has no result yet.
				this.dialogResult = null;
				this.window.DialogResult = null;
			}
		}

		/// <summary>
		/// A result given to the window itself (window.Close(true)) becomes the dialog's result.
		/// </summary>
		private void OnWindowClosed(object sender, EventArgs e)
		{
			if (this.window != null && this.window.DialogResult.HasValue)
				this.dialogResult = this.window.DialogResult;
			this.OnClosed(EventArgs.Empty);
		}

		protected virtual void OnOpened(EventArgs e)
		{
			if (this.Opened != null)
				this.Opened(this, e);
		}

		protected virtual void OnClosing(CancelEventArgs e)
		{
			if (this.Closing != null)
				this.Closing(this, e);
		}

		protected virtual void OnClosed(EventArgs e)
		{
			if (this.Closed != null)
				this.Closed(this, e);
		}
	}
}
