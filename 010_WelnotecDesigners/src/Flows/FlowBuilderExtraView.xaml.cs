/*
 * Shows a resizable side panel for a flow designer, holding one child view and pointing at a
 * target location. FlowBuilderExtraView places the child in its grid, draws an arrow toward the
 * target and a resize grip on the opposite side, and passes provider lookups on to the designer.
 * Show lazily creates a FlowBuilderExtraLayer, which restores and later saves the panel's size
 * under WindowId. The layer uses FlowBuilderExtraLayoutStrategy to place the panel beside the
 * target and keep it on screen. When the layer closes, the view drops it, cleans up the child,
 * raises Closed and, with autoDispose, disposes itself. Extenders copies step and connection
 * display data.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Providers;
using DecisionsFramework.Design.Flow;
namespace Welnotec.Designers.Flows {
	public partial class FlowBuilderExtraView : System.Windows.Controls.UserControl, IDisposable, IProviderContainer, IPersistPopupSize {
		/// <summary>
		/// Backing delegate for Closed, raised from OnWindowAfterClose after the layer has gone.
		/// </summary>
		Action<FlowBuilderExtraView> closed;
		/// <summary>
		/// Last pointer position during a grip drag, in this control's coordinates.
		/// </summary>
		double initialX, initialY;
		public event Action<FlowBuilderExtraView> Closed {
			add { closed += value; }
			remove { closed -= value; }
		}
		UIElement currentView = null;
		GlobalPoint currentTarget = null;
		/// <summary>
		/// When true, cleanup also disposes the child view and target if they implement
		/// IDisposable.
		/// </summary>
		bool autoDispose = false;
		FlowBuilderExtraLayer window = null;
		FlowDesigner designer = null;
		public FlowBuilderExtraView(FlowDesigner designer, UIElement view, GlobalPoint target, bool autoDispose = false) {
			this.designer = designer;
			this.autoDispose = autoDispose;
			currentTarget = target;
			InitializeComponent();
			InitializeView(view);
		}
		internal void InitializeView(UIElement view) {
			// Passing the current view again is a no-op; a replaced view is removed from the grid
			// but not disposed here.
			if(currentView == view)
				return;
			if(currentView != null) {
				LayoutRoot.Children.Remove(currentView);
				currentView = null;
			}
			currentView = view;
			if(currentView != null) {
				currentView = view;
				if(currentView is FrameworkElement) {
					var elem = (FrameworkElement)currentView;
					// The child fills column 2, row 3 of LayoutRoot with an 8-pixel margin.
					Grid.SetColumn(elem, 2);
					Grid.SetRow(elem, 3);
					elem.HorizontalAlignment = global::System.Windows.HorizontalAlignment.Stretch;
					elem.VerticalAlignment = global::System.Windows.VerticalAlignment.Stretch;
					elem.Margin = new Thickness(8);
				}
				LayoutRoot.Children.Add(currentView);
			}
		}
		internal void UpdateTranform() {
			// NaN means no arrow position: no target, or GetPoint threw during layout.
			double top = double.NaN;
			try {
				if(currentTarget != null) {
					// The arrow is placed 9 pixels above the target's Y in this control's
					// coordinates.
					top = (currentTarget.GetPoint(this).Y) - 9;
				}
			} catch { top = double.NaN; }//Ignore arrange exceptions
			// The arrow sits on the side named by HorizontalAlignment; a NaN position collapses
			// it.
			FrameworkElement arrowShown = HorizontalAlignment == global::System.Windows.HorizontalAlignment.Left ? leftArrowContainer : rightArrowContainer;
			FrameworkElement arrowHidden = HorizontalAlignment != global::System.Windows.HorizontalAlignment.Left ? leftArrowContainer : rightArrowContainer;
			TranslateTransform transform = HorizontalAlignment == global::System.Windows.HorizontalAlignment.Left ? leftArrowTransform : rightArrowTransform;
			if(!double.IsNaN(top) && arrowShown.Visibility != Visibility.Visible) arrowShown.Visibility = Visibility.Visible;
			else if(double.IsNaN(top) && arrowShown.Visibility != Visibility.Collapsed) arrowShown.Visibility = Visibility.Collapsed;
			if(arrowHidden.Visibility != Visibility.Collapsed) arrowHidden.Visibility = Visibility.Collapsed;

			if(!double.IsNaN(top) && transform.Y != top) transform.Y = top;
			// The grip sits on the side opposite the arrow, so Left alignment shows the left arrow
			// and the right grip.
			FrameworkElement gripShown = HorizontalAlignment != global::System.Windows.HorizontalAlignment.Left ? leftGrip : rightGrip;
			FrameworkElement gripHidden = HorizontalAlignment == global::System.Windows.HorizontalAlignment.Left ? leftGrip : rightGrip;

			if(gripShown.Visibility != Visibility.Visible) gripShown.Visibility = Visibility.Visible;
			if(gripHidden.Visibility != Visibility.Collapsed) gripHidden.Visibility = Visibility.Collapsed;
		}
		internal void Show(bool modal = false) {
			// These sizes are set before the layer is built, so a size the layer restores
			// overrides them; for a root 1000 high, Height is max(500, 700) = 700.
			Width = 560;
			Height = Math.Max(500, Application.Current.RootVisual.RenderSize.Height * 0.7);
			if(window == null) {
				window = new FlowBuilderExtraLayer(this, currentTarget);
				window.AfterClose += OnWindowAfterClose;
			}
			// Modal adds an overlay and lets the layer close itself.
			if(modal) {
				window.ShowOverlay = true;
				window.AutoClose = true;
				window.OverlayStyle = NorbeTix.UI.Themes.ThemeManager.Instance.GetStyle("silverpickerextraoverlay");
			}
			window.Show();
		}
		void OnWindowAfterClose(object sender, SilverLayerEventArgs args) {
			// Every closing layer is unhooked, but only the current one triggers cleanup.
			args.Layer.AfterClose -= OnWindowAfterClose;
			if(args.Layer == window) {
				// Content is detached and window cleared before Closed runs, so a handler may call
				// Show again and get a new layer.
				window.Content = null;
				window = null;
				CleanupCurrentView();
				if(closed != null) closed(this);
				if(autoDispose) Dispose();
			}
		}
		internal void Hide() {
			if(window != null) window.Close();
		}
		void CleanupCurrentView() {
			if(currentView != null) {
				LayoutRoot.Children.Remove(currentView);
				if(autoDispose && currentView is IDisposable) ((IDisposable)currentView).Dispose();
				currentView = null;
			}
		}
		public void Dispose() {
			CleanupCurrentView();
			if(currentTarget != null) {
				if(autoDispose && currentTarget is IDisposable) ((IDisposable)currentTarget).Dispose();
				currentTarget = null;
			}
			if(window != null) {
				window.Close();
				window = null;
			}
		}
		public bool HasProvidedObject(Type type) {
			// True only when the designer supplies a non-null object for the type.
			return GetProvidedObject(type) != null;
		}
		public T GetProvidedObject<T>() {
			object o = GetProvidedObject(typeof(T));
			// A provided object of another type yields default(T).
			return o is T ? (T)o : default(T);
		}
		public object GetProvidedObject(Type type) {
			object returnValue = null;
			if(designer != null) {
				try {
					// Reflection builds Extenders.GetProvidedStuff<type> for a type known only at
					// run time; any failure, or a null designer, returns null.
					var method = typeof(NorbeTix.UI.Providers.Extenders).GetMethod("GetProvidedStuff").MakeGenericMethod(type);
					returnValue = method.Invoke(null, new FlowDesigner[] { designer });
				} catch {
					returnValue = null;
				}
			}
			return returnValue;
		}
		void OnCloseButtonClick(object sender, RoutedEventArgs e) {
			Hide();
		}
		internal void UpdatePosition(GlobalPoint stickTo = null) {
			// Does nothing before Show; a null stickTo keeps the layer's current target.
			if(window == null) return;
			window.UpdateStickToTarget(stickTo);
		}
		void OnGripMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
			FrameworkElement shown = HorizontalAlignment != global::System.Windows.HorizontalAlignment.Left ? leftGrip : rightGrip;
			// A non-null downLocation marks a grip drag as active; it is set only if the grip
			// captures the mouse.
			if(shown.CaptureMouse()) {
				downLocation = ((GlobalPoint)e).GetPointOnElement(shown);
				Point point = e.GetPosition(this);
				initialX = point.X;
				initialY = point.Y;
			}
		}
		void OnGripMouseMove(object sender, MouseEventArgs e) {
			if(downLocation == null)
				return;
			(Parent as UIElement).UpdateLayout();
			Point point = e.GetPosition(this);
			// Width and height never drop below 100; for example Width 560, initialX 200 and
			// point.X 150 give 510 when Left-aligned and 610 otherwise.
			if(HorizontalAlignment == global::System.Windows.HorizontalAlignment.Left) {
				Width = Math.Max(100, Width - (initialX - point.X));
				initialX = point.X;
			} else {
				double width = Math.Max(100, this.Width + (initialX - point.X));
				this.Width = width;
			}
			// Height follows the vertical pointer move, so dragging from Y 300 to 340 adds 40.
			Height = Math.Max(100, Height - (initialY - point.Y));
			initialY = point.Y;
		}
		void OnGripMouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
			// Ends the drag and releases the grip's capture.
			if(downLocation != null) {
				downLocation = null;
				FrameworkElement shown = HorizontalAlignment != global::System.Windows.HorizontalAlignment.Left ? leftGrip : rightGrip;
				shown.ReleaseMouseCapture();
			}
		}
		GlobalPoint downLocation = null;
		/// <summary>
		/// Key under which FlowBuilderExtraLayer restores and saves this panel's size.
		/// </summary>
		public string WindowId {
			get {
				return "2";
			}
		}
	}
	/// <summary>
	/// Places layer content next to a GlobalPoint target, or centers it when there is none, then
	/// sizes and arranges it.
	/// </summary>
	public sealed class FlowBuilderExtraLayoutStrategy : ISilverLayerLayoutStrategy {
		public GlobalPoint Target { get; private set; }
		public FlowBuilderExtraLayoutStrategy(GlobalPoint stickTo) {
			Target = stickTo;
		}
		public Rect ArrangeContent(FrameworkElement content, Size finalSize) {
			HorizontalAlignment horizontalAlignment = content.HorizontalAlignment;
			VerticalAlignment verticalAlignment = content.VerticalAlignment;
			// Placement starts from the content's desired size.
			double width = content.DesiredSize.Width, height = content.DesiredSize.Height;
			Rect location;
			// With no target, content is centered in the root visual; when it is taller, it is
			// pinned to the top and cut to the root's height, so 900 in 800 becomes Y 0, height
			// 800.
			if(Target == null) {
				Rect target = new Rect(0.0, 0.0, Application.Current.RootVisual.RenderSize.Width, Application.Current.RootVisual.RenderSize.Height);
				location = new Rect((target.Width - width) / 2, (target.Height - height) / 2, width, height);
				if(location.Top < 0) {
					location.Y = 0;
					location.Height = target.Height;
				}
			} else {
				// The anchor is in root coordinates; a NaN or infinite coordinate is treated as 0.
				Point anchorPoint = Target.GetPoint(Application.Current.RootVisual);
				double left, right;
				if(double.IsNaN(anchorPoint.X) || double.IsInfinity(anchorPoint.X)) {
					left = 0;
				} else {
					// Left puts the content's left edge on the anchor, Right its right edge,
					// anything else centers it.
					if(horizontalAlignment == HorizontalAlignment.Left) left = anchorPoint.X;
					else if(horizontalAlignment == HorizontalAlignment.Right) left = anchorPoint.X - width;
					else left = anchorPoint.X - (width / 2);//Center
				}
				double top, bottom;
				if(double.IsNaN(anchorPoint.Y) || double.IsInfinity(anchorPoint.Y)) {
					top = 0;
				} else {
					if(verticalAlignment == VerticalAlignment.Top) top = anchorPoint.Y;
					else if(verticalAlignment == VerticalAlignment.Bottom) top = anchorPoint.Y - height;
					else top = anchorPoint.Y - (height / 2);//Center
				}
				location = new Rect(left, top, width, height);
				// A left overflow under 20% of the width shrinks the width; a larger one only
				// shifts it; e.g. width 500 at -50 becomes 450 at X 0.
				if(location.Left < 0) {
					if(-location.Left < location.Width * 0.2) location.Width += location.Left;
					location.X = 0;
				}
				// The same 20% rule on the right: with finalSize width 1000 and width 500, a right
				// edge of 1050 trims the width to 450, and a right edge of 1120 moves X to 500.
				if(location.Right > finalSize.Width) {
					if(location.Right - finalSize.Width < location.Width * 0.2)
						location.Width = finalSize.Width - location.Left;
					else
						location.X = finalSize.Width - location.Width;
				}
				// The content keeps at least 40 pixels above and 10 below; if shifting up breaks
				// the top margin, it is pinned at 40 and cut to finalSize.Height minus 50.
				if(location.Top < 40)
					location.Y = 40;
				if(location.Bottom > finalSize.Height - 10)
					location.Y -= location.Bottom - (finalSize.Height - 10);
				if(location.Top < 40) {
					location.Y = 40;
					location.Height = finalSize.Height - 40 - 10;
				}
			}
			// The size is written back so the content lays out at the arranged rectangle.
			if(content.Height != location.Height) content.Height = location.Height;
			if(content.Width != location.Width) content.Width = location.Width;
			content.Arrange(location);
			var bindingView = content as FlowBuilderExtraView;
			// The arrow is repositioned only after Arrange, when the target's point relative to
			// the view can be resolved.
			if(bindingView != null) bindingView.UpdateTranform();
			return location;
		}
	}
	public static class Extenders {
		/// <summary>
		/// Builds a new StepDisplayData with the listed members taken from the source; a null
		/// source throws.
		/// </summary>
		public static StepDisplayData Clone(this StepDisplayData data) {
			return new StepDisplayData() {
				X = data.X,
				Y = data.Y,
				Width = data.Width,
				Height = data.Height,
				IsAsync = data.IsAsync,
				OutputPaths = data.OutputPaths,
				ShapeType = data.ShapeType,
				StepDescription = data.StepDescription,
				StepID = data.StepID,
				StepName = data.StepName
			};
		}
		/// <summary>
		/// Builds a new StepConnectionData with the listed members taken from the source; a null
		/// source throws.
		/// </summary>
		public static StepConnectionData Clone(this StepConnectionData data) {
			return new StepConnectionData() {
				ConnectionId = data.ConnectionId,
				FromId = data.FromId,
				FromPortNumber = data.FromPortNumber,
				ToId = data.ToId,
				ToPortNumber = data.ToPortNumber,
				PathName = data.PathName,
				Waypoints = data.Waypoints,
				ConnectClosestPorts = data.ConnectClosestPorts
			};
		}
	}
	/// <summary>
	/// Layer that shows a FlowBuilderExtraView without an overlay by default and keeps its size
	/// between openings.
	/// </summary>
	public class FlowBuilderExtraLayer : SilverLayer {
		public FlowBuilderExtraLayer(FrameworkElement content, GlobalPoint stickTo) {
			ShowOverlay = false;
			Content = content;
			UpdateStickToTarget(stickTo);
			// The stored size for the content's WindowId, if any, replaces the size already set on
			// the content.
			if(Content is IPersistPopupSize) {
				WindowLayoutInformation stored = WindowLayoutHelper.RestoreSizeAndPosition(((IPersistPopupSize)Content).WindowId);
				if(stored != null) {
					Content.Width = stored.Width;
					Content.Height = stored.Height;
				}
			}
		}
		protected override void OnBeforeClose() {
			base.OnBeforeClose();
			if(Content is IPersistPopupSize) {
				// Only width and height are saved; position arguments are zero.
				WindowLayoutHelper.SaveSizeAndPosition(((IPersistPopupSize)Content).WindowId, 0, 0, Content.Width, Content.Height, 0, 0, SilverWindowState.Normal);
			}
		}
		internal void UpdateStickToTarget(GlobalPoint stickTo) {
			// A null stickTo reuses the current strategy's target, so only the layout is
			// refreshed.
			if(stickTo == null && LayoutStrategy != null && LayoutStrategy is FlowBuilderExtraLayoutStrategy) stickTo = ((FlowBuilderExtraLayoutStrategy)LayoutStrategy).Target;
			LayoutStrategy = new FlowBuilderExtraLayoutStrategy(stickTo);
		}
	}
}
