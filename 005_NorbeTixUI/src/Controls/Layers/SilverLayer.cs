using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace NorbeTix.UI.Controls.Layers
{
	/// <summary>
	/// A layer shown above the application: an optional overlay covering everything below, and the
	/// content (in its frame, for windows), placed by the layout strategy (centred without one). Show hands the layer to the
	/// layer manager (the root visual) under LayerGroupId; Close takes it away again.
	/// </summary>
	public class SilverLayer : Panel
	{
		private static readonly Brush OverlayFill = new SolidColorBrush(Color.FromArgb(0x40, 0, 0, 0));
		private readonly Rectangle overlay = new Rectangle();
		private FrameworkElement content;
		private FrameworkElement presenter;
		private bool showOverlay = true;
		private bool autoClose;

		public SilverLayer()
		{
			this.LayerGroupId = KnownSilverLayerGroups.WindowLayers;
			this.overlay.Fill = OverlayFill;
			this.overlay.MouseLeftButtonDown += this.OnOverlayMouseLeftButtonDown;
			this.Children.Add(this.overlay);
		}

		/// <summary>
		/// The layer's content.
		/// </summary>
		public FrameworkElement Content
		{
			get { return this.content; }
			set
			{
				if (this.content == value)
					return;
				if (this.presenter != null)
					this.Children.Remove(this.presenter);
				this.content = value;
				this.presenter = this.Frame(value);
				if (this.presenter != null)
					this.Children.Add(this.presenter);
			}
		}

		/// <summary>
		/// The element laid out for the content: the content itself, or a frame around it (null
		/// without content).
		/// </summary>
		protected virtual FrameworkElement Frame(FrameworkElement content)
		{
			return content;
		}

		/// <summary>
		/// The id the layer manager gave the layer when it was shown.
		/// </summary>
		public string Id { get; private set; }

		/// <summary>
		/// The group the layer is shown in (see KnownSilverLayerGroups).
		/// </summary>
		public string LayerGroupId { get; set; }

		/// <summary>
		/// Places the content; null centres it.
		/// </summary>
		public ISilverLayerLayoutStrategy LayoutStrategy { get; set; }

		/// <summary>
		/// Whether the overlay dims (and blocks) what lies below the layer.
		/// </summary>
		public bool ShowOverlay
		{
			get { return this.showOverlay; }
			set
			{
				this.showOverlay = value;
				this.UpdateOverlay();
			}
		}

		/// <summary>
		/// The overlay is shown when asked for, and kept (transparent) for AutoClose so that a click
		/// outside the content reaches the layer.
		/// </summary>
		private void UpdateOverlay()
		{
			this.overlay.Visibility = this.showOverlay || this.autoClose ? Visibility.Visible : Visibility.Collapsed;
			this.overlay.Fill = this.showOverlay ? OverlayFill : Brushes.Transparent;
		}

		public Style OverlayStyle
		{
			get { return this.overlay.Style; }
			set { this.overlay.Style = value; }
		}

		/// <summary>
		/// Close the layer when the user clicks outside its content.
		/// </summary>
		public bool AutoClose
		{
			get { return this.autoClose; }
			set
			{
				this.autoClose = value;
				this.UpdateOverlay();
			}
		}

		/// <summary>
		/// Hide the layer like a context menu: a mouse press anywhere outside its content closes
		/// it, without an overlay blocking what lies below (notices leave it off).
		/// </summary>
		public bool AutoHideContextMenu { get; set; }

		public bool IsShown { get; private set; }

		private UIElement autoHideRoot;

		private void AttachAutoHide()
		{
			Application app = Application.Current;
			this.autoHideRoot = this.AutoHideContextMenu && app != null ? app.RootVisual : null;
			if (this.autoHideRoot != null)
				this.autoHideRoot.AddHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(this.OnRootMouseLeftButtonDown), true);
		}

		private void DetachAutoHide()
		{
			if (this.autoHideRoot != null)
				this.autoHideRoot.RemoveHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(this.OnRootMouseLeftButtonDown));
			this.autoHideRoot = null;
		}

		private void OnRootMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			DependencyObject source = e.OriginalSource as DependencyObject;
			while (source != null && source != this.presenter)
				source = VisualTreeHelper.GetParent(source) ?? (source is FrameworkElement ? ((FrameworkElement)source).Parent : null);
			if (source == null)
				this.Close(e.OriginalSource);
		}

		public event SilverLayerEventHandler AfterShow;
		public event SilverLayerCancelableEventHandler Closing;
		public event SilverLayerEventHandler AfterClose;
		public event SilverLayerExceptionEventHandler Error;

		/// <summary>
		/// The manager that shows the layers: the root visual.
		/// </summary>
		protected static ISilverLayerManager LayerManager
		{
			get
			{
				Application app = Application.Current;
				ISilverLayerManager manager = app == null ? null : app.RootVisual as ISilverLayerManager;
				if (manager == null)
					throw new InvalidOperationException("The application's root visual is not a layer manager.");
				return manager;
			}
		}

		public virtual void Show()
		{
			if (this.IsShown)
				return;
			try
			{
				this.Id = LayerManager.AddLayer(this.LayerGroupId, this);
				this.IsShown = true;
				this.AttachAutoHide();
			}
			catch (Exception ex)
			{
				if (this.Error == null)
					throw;
				this.Error(this, new SilverLayerExceptionEventArgs(this, ex));
				return;
			}
			if (this.AfterShow != null)
				this.AfterShow(this, new SilverLayerEventArgs(this));
		}

		public void Close()
		{
			this.Close(this);
		}

		/// <summary>
		/// Closes the layer unless a Closing handler cancels; originalSource tells the handlers what
		/// asked for it.
		/// </summary>
		protected virtual void Close(object originalSource)
		{
			if (!this.IsShown)
				return;
			if (this.Closing != null)
			{
				SilverLayerCancelableEventArgs args = new SilverLayerCancelableEventArgs(this, originalSource);
				this.Closing(this, args);
				if (args.Cancel)
					return;
			}
			this.OnBeforeClose();
			this.DetachAutoHide();
			LayerManager.RemoveLayer(this.Id);
			this.IsShown = false;
			this.OnAfterClose();
			if (this.AfterClose != null)
				this.AfterClose(this, new SilverLayerEventArgs(this));
		}

		/// <summary>
		/// Called when the layer is about to close (no Closing handler cancelled), while it is still shown.
		/// </summary>
		protected virtual void OnBeforeClose()
		{
		}

		/// <summary>
		/// Called once the layer was removed, before AfterClose is raised.
		/// </summary>
		protected virtual void OnAfterClose()
		{
		}

		private void OnOverlayMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (this.AutoClose)
			{
				e.Handled = true;
				this.Close(this.overlay);
			}
		}

		protected override Size MeasureOverride(Size availableSize)
		{
			this.overlay.Measure(availableSize);
			if (this.presenter != null)
				this.presenter.Measure(availableSize);
			double width = double.IsInfinity(availableSize.Width) ? (this.presenter == null ? 0 : this.presenter.DesiredSize.Width) : availableSize.Width;
			double height = double.IsInfinity(availableSize.Height) ? (this.presenter == null ? 0 : this.presenter.DesiredSize.Height) : availableSize.Height;
			return new Size(width, height);
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			this.overlay.Arrange(new Rect(new Point(0, 0), finalSize));
			if (this.presenter != null)
			{
				if (this.LayoutStrategy != null)
					this.LayoutStrategy.ArrangeContent(this.presenter, finalSize);
				else
				{
					Size desired = this.presenter.DesiredSize;
					this.presenter.Arrange(new Rect(Math.Max(0, (finalSize.Width - desired.Width) / 2), Math.Max(0, (finalSize.Height - desired.Height) / 2), desired.Width, desired.Height));
				}
			}
			return finalSize;
		}
	}
}
