using System;
using System.Windows;

namespace NorbeTix.UI.Controls.Layers
{
	/// <summary>
	/// A layer that behaves as a window around its content: it has a title, a state, may be
	/// resized, maximized or closed by the user, and closes when DialogResult is set.
	/// </summary>
	public class SilverWindowBase : SilverLayer
	{
		private bool? dialogResult;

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
