using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Controls.Layers;

namespace NorbeTix.UI.Controls
{
	/// <summary>
	/// A dialog written as a control: Show puts it in a window layer, setting DialogResult or
	/// calling Close takes it away. Closing may be cancelled; Closed follows.
	/// </summary>
	public class SilverChildWindow : ContentControl, INotifyPropertyChanged
	{
		private SilverWindowBase window;
		private bool? dialogResult;

		public SilverChildWindow()
		{
			this.CanResize = true;
			this.CanMaximize = true;
			this.CanClose = true;
			this.HasCloseButton = true;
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
					this.Close();
			}
		}

		public event EventHandler<CancelEventArgs> Closing;

		public event EventHandler Closed;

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
			this.window = new SilverWindowBase(this)
			{
				Title = this.Title,
				CanResize = this.CanResize,
				CanMaximize = this.CanMaximize,
				CanClose = this.CanClose && this.HasCloseButton,
				LayerGroupId = KnownSilverLayerGroups.DialogLayers
			};
			this.window.Closing += this.OnWindowClosing;
			this.window.Closed += this.OnWindowClosed;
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

		private void OnWindowClosing(object sender, SilverLayerCancelableEventArgs args)
		{
			CancelEventArgs e = new CancelEventArgs();
			this.OnClosing(e);
			args.Cancel = e.Cancel;
		}

		private void OnWindowClosed(object sender, EventArgs e)
		{
			SilverWindowBase closed = this.window;
			this.window = null;
			if (closed != null)
			{
				closed.Closing -= this.OnWindowClosing;
				closed.Closed -= this.OnWindowClosed;
				closed.Content = null;
			}
			this.OnClosed(EventArgs.Empty);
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
