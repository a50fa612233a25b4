using System;
using System.Windows;
using NorbeTix.UI.Themes;

namespace NorbeTix.UI.Controls.Layers
{
	/// <summary>
	/// A layer that behaves as a window around its content: it has a title, a state, may be
	/// resized, maximized or closed by the user, and closes when DialogResult is set.
	/// </summary>
	public class SilverWindowBase : SilverLayer, ISilverWindow
	{
		private bool? dialogResult;
		private string contentStyleKey;

		public SilverWindowBase()
		{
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

		public string Title { get; set; }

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

		public bool CanClose { get; set; }

		private SilverWindowState windowState;

		public SilverWindowState WindowState
		{
			get { return this.windowState; }
			set
			{
				this.windowState = value;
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
				this.Content.Arrange(new Rect(new Point(0, 0), finalSize));
				return finalSize;
			}
			return base.ArrangeOverride(finalSize);
		}
	}
}
