using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using NorbeTix.UI.Themes;

namespace NorbeTix.UI.Controls.Layers
{
	/// <summary>
	/// A layer that behaves as a window around its content: it has a title, a state, may be
	/// resized, maximized or closed by the user, and closes when DialogResult is set. Its frame
	/// shows the title and, when the user may close it, a close button above the content;
	/// dragging the title bar moves a window that CanMove.
	/// </summary>
	public class SilverWindowBase : SilverLayer, ISilverWindow
	{
		private bool? dialogResult;
		private string contentStyleKey;
		private string title;
		private readonly Border frame = new Border { BorderBrush = Brushes.Gray };
		private readonly DockPanel titleBar = new DockPanel { Background = Brushes.LightGray };
		private readonly TextBlock titleText = new TextBlock { FontWeight = FontWeights.Bold, Margin = new Thickness(6, 3, 6, 3), VerticalAlignment = VerticalAlignment.Center, TextTrimming = TextTrimming.CharacterEllipsis };
		private readonly Button closeButton = new Button { Content = "X", Margin = new Thickness(2), Padding = new Thickness(6, 0, 6, 0) };
		private readonly Border body = new Border();
		private readonly TranslateTransform offset = new TranslateTransform();
		private Point dragStart;

		public SilverWindowBase()
		{
			DockPanel.SetDock(this.closeButton, Dock.Right);
			this.titleBar.Children.Add(this.closeButton);
			this.titleBar.Children.Add(this.titleText);
			DockPanel layout = new DockPanel();
			DockPanel.SetDock(this.titleBar, Dock.Top);
			layout.Children.Add(this.titleBar);
			layout.Children.Add(this.body);
			this.frame.Child = layout;
			this.frame.RenderTransform = this.offset;
			this.closeButton.Click += (s, a) => this.Close();
			this.titleBar.MouseLeftButtonDown += this.OnTitleBarMouseLeftButtonDown;
			this.titleBar.MouseMove += this.OnTitleBarMouseMove;
			this.titleBar.MouseLeftButtonUp += (s, a) => this.titleBar.ReleaseMouseCapture();
			this.CanResize = true;
			this.CanMaximize = true;
			this.CanClose = true;
			this.AfterClose += (s, a) => this.OnClosed();
		}

		public SilverWindowBase(FrameworkElement content)
			: this()
		{
			this.Content = content;
		}

		public string Title
		{
			get { return this.title; }
			set
			{
				this.title = value;
				this.titleText.Text = value ?? string.Empty;
				this.UpdateTitleBar();
			}
		}

		/// <summary>
		/// Whether the user may move the window by dragging its title bar.
		/// </summary>
		public bool CanMove { get; set; }

		/// <summary>
		/// The content sits in the window's frame; the frame (border, background and title bar)
		/// shows while the window has a title or a close button.
		/// </summary>
		protected override FrameworkElement Frame(FrameworkElement content)
		{
			this.body.Child = content;
			return content == null ? null : this.frame;
		}

		private void UpdateTitleBar()
		{
			bool framed = !string.IsNullOrEmpty(this.title) || this.CanClose;
			this.titleBar.Visibility = framed ? Visibility.Visible : Visibility.Collapsed;
			this.frame.BorderThickness = new Thickness(framed ? 1 : 0);
			this.frame.Background = framed ? SystemColors.WindowBrush : null;
		}

		private void OnTitleBarMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (!this.CanMove || this.WindowState == SilverWindowState.Maximized)
				return;
			Point position = e.GetPosition(this);
			this.dragStart = new Point(position.X - this.offset.X, position.Y - this.offset.Y);
			this.titleBar.CaptureMouse();
			e.Handled = true;
		}

		private void OnTitleBarMouseMove(object sender, MouseEventArgs e)
		{
			if (!this.titleBar.IsMouseCaptured)
				return;
			Point position = e.GetPosition(this);
			this.offset.X = position.X - this.dragStart.X;
			this.offset.Y = position.Y - this.dragStart.Y;
		}

		/// <summary>
		/// The theme style key given to the window's content (for example the designer window's
		/// frame); applied now and again when the window is shown.
		/// </summary>
		public string ContentStyleKey
		{
			get { return this.contentStyleKey; }
			set
			{
				this.contentStyleKey = value;
				this.ApplyContentStyleKey();
			}
		}

		private void ApplyContentStyleKey()
		{
			if (this.contentStyleKey != null && this.Content != null)
				ThemeManager.SetStyleKey(this.Content, this.contentStyleKey);
		}

		public override void Show()
		{
			this.ApplyContentStyleKey();
			this.RestorePersistedSize();
			base.Show();
		}

		/// <summary>
		/// Content that persists its popup size (IPersistPopupSize) gets the size and state it was
		/// closed with last time.
		/// </summary>
		private void RestorePersistedSize()
		{
			IPersistPopupSize persist = this.Content as IPersistPopupSize;
			if (persist == null)
				return;
			WindowLayoutInformation stored = WindowLayoutHelper.RestoreSizeAndPosition(persist.WindowId);
			if (stored == null)
				return;
			if (stored.Width > 0 && !double.IsInfinity(stored.Width))
				this.Content.Width = stored.Width;
			if (stored.Height > 0 && !double.IsInfinity(stored.Height))
				this.Content.Height = stored.Height;
			this.WindowState = stored.WindowState;
		}

		protected override void OnBeforeClose()
		{
			base.OnBeforeClose();
			IPersistPopupSize persist = this.Content as IPersistPopupSize;
			if (persist != null)
				WindowLayoutHelper.SaveSizeAndPosition(persist.WindowId, 0, 0, this.Content.Width, this.Content.Height, this.ActualWidth, this.ActualHeight, this.WindowState);
		}

		/// <summary>
		/// Closes the window with the result (a Closing handler may still cancel); null closes it
		/// without an outcome.
		/// </summary>
		public void Close(bool? dialogResult)
		{
			this.dialogResult = dialogResult;
			this.Close();
		}

		public bool CanResize { get; set; }

		public bool CanMaximize { get; set; }

		public bool CanClose
		{
			get { return this.closeButton.Visibility == Visibility.Visible; }
			set
			{
				this.closeButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
				this.UpdateTitleBar();
			}
		}

		private SilverWindowState windowState;

		public SilverWindowState WindowState
		{
			get { return this.windowState; }
			set
			{
				this.windowState = value;
				this.frame.RenderTransform = value == SilverWindowState.Maximized ? null : this.offset;
				this.InvalidateArrange();
			}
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
				if (value.HasValue && this.IsShown)
					this.Close();
			}
		}

		/// <summary>
		/// Raised after the window closed.
		/// </summary>
		public event EventHandler Closed;

		protected virtual void OnClosed()
		{
			if (this.Closed != null)
				this.Closed(this, EventArgs.Empty);
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			if (this.WindowState == SilverWindowState.Maximized && this.Content != null && this.LayoutStrategy == null)
			{
				base.ArrangeOverride(finalSize);
				this.frame.Arrange(new Rect(new Point(0, 0), finalSize));
				return finalSize;
			}
			return base.ArrangeOverride(finalSize);
		}
	}
}
