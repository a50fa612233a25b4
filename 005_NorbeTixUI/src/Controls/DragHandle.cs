using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NorbeTix.UI.Controls
{
	/// <summary>
	/// A handle the user drags with the left mouse button (resize grips, waypoints): DragStart
	/// when it is pressed (a handler may cancel the drag), DragMove while the mouse moves with the
	/// handle captured, DragEnd when it is released. The event arguments carry where the press
	/// was, where the mouse was last and where it is now.
	/// </summary>
	public class DragHandle : Control
	{
		private GlobalPoint initialLocation;
		private GlobalPoint lastLocation;
		private bool dragging;

		/// <summary>The element named "handle" in the template, once it has been applied.</summary>
		protected FrameworkElement handle;

		/// <summary>When set, a drag cut short by losing the mouse capture still ends with DragEnd.</summary>
		public bool ForceDragEnd { get; set; }

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			handle = GetTemplateChild("handle") as FrameworkElement;
		}

		public event DragHandleCancelableEventHandler DragStart;

		public event DragHandleEventHandler DragMove;

		public event DragHandleEventHandler Drag { add { DragMove += value; } remove { DragMove -= value; } }

		public event DragHandleEventHandler DragEnd;

		public bool IsDragging
		{
			get { return dragging; }
		}

		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonDown(e);
			GlobalPoint current = new GlobalPoint(e);
			DragHandleCancelableEventArgs args = new DragHandleCancelableEventArgs(current, current, current.GetRootVisualPoint(), current);
			DragHandleCancelableEventHandler handler = DragStart;
			if (handler != null)
				handler(this, args);
			if (args.Cancel)
				return;
			initialLocation = current;
			lastLocation = current;
			dragging = CaptureMouse();
			e.Handled = true;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (!dragging)
				return;
			GlobalPoint current = new GlobalPoint(e);
			DragHandleEventArgs args = new DragHandleEventArgs(initialLocation, lastLocation, lastLocation.GetRootVisualPoint(), current);
			lastLocation = current;
			DragHandleEventHandler handler = DragMove;
			if (handler != null)
				handler(this, args);
		}

		protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonUp(e);
			if (!dragging)
				return;
			dragging = false;
			ReleaseMouseCapture();
			GlobalPoint current = new GlobalPoint(e);
			DragHandleEventArgs args = new DragHandleEventArgs(initialLocation, lastLocation, lastLocation.GetRootVisualPoint(), current);
			DragHandleEventHandler handler = DragEnd;
			if (handler != null)
				handler(this, args);
			e.Handled = true;
		}

		protected override void OnLostMouseCapture(MouseEventArgs e)
		{
			base.OnLostMouseCapture(e);
			if (!dragging)
				return;
			dragging = false;
			if (ForceDragEnd && DragEnd != null)
			{
				GlobalPoint current = new GlobalPoint(e);
				DragEnd(this, new DragHandleEventArgs(initialLocation, lastLocation, lastLocation.GetRootVisualPoint(), current));
			}
		}
	}
}
