/*
 * Lets the user move and resize an IResizableComponent with the mouse. The edge and corner
 * handlers turn a handle's offset into left, top, width and height changes applied through Draged.
 * The body's mouse handlers move the component by the pointer's displacement, and report a press
 * with no move as Click. A right press and release at the same spot opens the context menu of
 * selectable components.
 */
using NorbeTix.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Welnotec.Designers.Common
{
    public partial class Resizer : UserControl
    {
        private IResizableComponent component;
        /// <summary>
        /// Press point anchored to component.View, set by a left press; while it is null,
        /// OnMouseMove ignores plain hovering.
        /// </summary>
        private NorbeTix.UI.GlobalPoint mouseDownLocation = null;
        /// <summary>
        /// Latest pointer position of the current drag, null until the first move after a press;
        /// this is how the release tells a click from a drag.
        /// </summary>
        private NorbeTix.UI.GlobalPoint lastMouseDownLocation = null;
        private NorbeTix.UI.GlobalPoint lastMouseDownLocationRooted = null;
        public event ResizeEventHandler ResizeStart;
        public event ResizeEventHandler ResizeProgress;
        public event ResizeEventHandler ResizeEnd;

        public event EventHandler Click;

        public event DragHandleEventHandler MoveStart;
        public event DragHandleEventHandler MoveProgress;
        public event DragHandleEventHandler MoveEnd;

        public Resizer(IResizableComponent component)
        {
            InitializeComponent();

            this.component = component;

            // In WPF a Transparent brush is hit-testable and a null Fill is not, so only
            // components that allow moving from the resizer let the background catch presses.
            if ( this.component.CanMoveFromResizer)
                bg.Fill = new SolidColorBrush(Colors.Transparent);
            else
                bg.Fill = null;
        }

        #region resize event
        private void ResizeOnlyDragStart(object sender, DragHandleEventArgs args)
        {
            if (ResizeStart != null)
                ResizeStart(this, new ResizeEventArgs(args.InitialLocation, args.CurrentLocation, 0, 0, 0, 0));
        }
        
        private void ResizeAndMoveDragStart(object sender, DragHandleEventArgs args)
        {
            ResizeOnlyDragStart(sender, args);

            if ( MoveStart != null )
                MoveStart(this, args);
        }

        private void ResizeOnlyDragEnd(object sender, DragHandleEventArgs args)
        {
            // The end event carries the final rooted offset in the same pattern as the top-left
            // corner: left and top shift by the offset, and width and height shrink by it.
            if (ResizeEnd != null)
                ResizeEnd(this, new ResizeEventArgs(args.InitialLocation, args.CurrentLocation, args.RootedOffsetX, args.RootedOffsetY, -args.RootedOffsetX, -args.RootedOffsetY));
        }

        private void ResizeAndMoveDragEnd(object sender, DragHandleEventArgs args)
        {
            ResizeOnlyDragEnd(sender, args);

            if (MoveEnd != null)
                MoveEnd(this, args);
        }

        /// <summary>
        /// A moving left or top edge shifts the position and takes the opposite size change.
        /// Example: dragging top-left by (10, -4) moves by (10, -4) and resizes by (-10, +4).
        /// </summary>
        private void TopLeftDrag(object sender, DragHandleEventArgs args)
        {
            Draged(args, args.RootedOffsetX, args.RootedOffsetY, -args.RootedOffsetX, -args.RootedOffsetY);
        }

        private void TopDrag(object sender, DragHandleEventArgs args)
        {
            Draged(args, 0, args.RootedOffsetY, 0, -args.RootedOffsetY);
        }

        private void TopRightDrag(object sender, DragHandleEventArgs args)
        {
            Draged(args, 0, args.RootedOffsetY, args.RootedOffsetX, -args.RootedOffsetY);
        }

        private void RightDrag(object sender, DragHandleEventArgs args)
        {
            Draged(args, 0, 0, args.RootedOffsetX, 0);
        }

        private void BottomRightDrag(object sender, DragHandleEventArgs args)
        {
            Draged(args, 0, 0, args.RootedOffsetX, args.RootedOffsetY);
        }

        private void BottomDrag(object sender, DragHandleEventArgs args)
        {
            Draged(args, 0, 0, 0, args.RootedOffsetY);
        }

        private void BottomLeftDrag(object sender, DragHandleEventArgs args)
        {
            Draged(args, args.RootedOffsetX, 0, -args.RootedOffsetX, args.RootedOffsetY);
        }

        private void LeftDrag(object sender, DragHandleEventArgs args)
        {
            Draged(args, args.RootedOffsetX, 0, -args.RootedOffsetX, 0);
        }
        #endregion

        #region moving
        /// <summary>
        /// Capturing the mouse keeps move and release events coming to this element even if the
        /// pointer leaves it during the drag.
        /// </summary>
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ((UIElement)sender).CaptureMouse();
            e.Handled = true;

            mouseDownLocation = ((NorbeTix.UI.GlobalPoint)e).GetPointOnElement(component.View);

            // Clearing the last location makes the next move the first of a new drag, so MoveStart
            // fires once per drag.
            lastMouseDownLocation = null;
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (mouseDownLocation == null)
                return;

            NorbeTix.UI.GlobalPoint hostPoint = e;

            // On the first move after a press, the drag is announced before its first progress
            // event.
            if (lastMouseDownLocation == null)
            {
                lastMouseDownLocation = hostPoint;
                lastMouseDownLocationRooted = lastMouseDownLocation.GetRootVisualPoint();

                if (MoveStart != null)
                    MoveStart(this, new DragHandleEventArgs(mouseDownLocation, lastMouseDownLocation, lastMouseDownLocationRooted, hostPoint));
            }
            else
            {
                lastMouseDownLocation = hostPoint;
                lastMouseDownLocationRooted = lastMouseDownLocation.GetRootVisualPoint();
            }

            if (MoveProgress != null)
                MoveProgress(this, new DragHandleEventArgs(mouseDownLocation, lastMouseDownLocation, lastMouseDownLocationRooted, hostPoint));

            MoveComponent(mouseDownLocation, hostPoint);
        }

        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ((UIElement)sender).ReleaseMouseCapture();
            e.Handled = true;

            // A press released with no move in between counts as a click, and then no MoveEnd is
            // sent.
            if (Click != null && mouseDownLocation != null && lastMouseDownLocation == null)
                Click(this, new EventArgs());

            if (MoveEnd != null && lastMouseDownLocation != null)
                MoveEnd(this, new DragHandleEventArgs(mouseDownLocation, lastMouseDownLocation, lastMouseDownLocationRooted, e));

            mouseDownLocation = lastMouseDownLocation = null;
        }

        /// <summary>
        /// Adds the pointer's displacement, measured in component.View coordinates, to Left and
        /// Top. Example: reference (5, 5) and pointer (15, 8) move the component by (+10, +3).
        /// </summary>
        private void MoveComponent(NorbeTix.UI.GlobalPoint componentReferencePoint, NorbeTix.UI.GlobalPoint currentPoint)
        {
            if (componentReferencePoint == null || currentPoint == null || component == null || !component.CanMove)
                return;

            Point point = componentReferencePoint.GetPoint(component.View);
            Point current = currentPoint.GetPoint(component.View);
            component.Move(component.Left - point.X + current.X, component.Top - point.Y + current.Y);
        }
        #endregion

        /// <summary>
        /// Listeners get the raw deltas first. The position and size then change only if CanMove is
        /// set, and the size changes only if CanResize is also set.
        /// </summary>
        private void Draged(DragHandleEventArgs args, double offsetLeft, double offsetTop, double offfsetWith, double offsetHeight)
        {
            if ( ResizeProgress != null )
                ResizeProgress(this, new ResizeEventArgs(args.LastLocation, args.CurrentLocation, offsetLeft, offsetTop, offfsetWith, offsetHeight));

            if (component.CanMove)
            {
                component.Move(component.Left + offsetLeft, component.Top + offsetTop);
                if ( component.CanResize )
                    component.Resize(component.Width + offfsetWith, component.Height + offsetHeight);
            }
        }

        #region right click to context menu
        /// <summary>
        /// Root-visual position of a right press on a selectable component; null when no such press
        /// is pending.
        /// </summary>
        private NorbeTix.UI.GlobalPoint mouseRightButtonLocation = null;

        private void OnMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!(component is Welnotec.Designers.Flows.ISelectableObject))
                return;

            mouseRightButtonLocation = ((NorbeTix.UI.GlobalPoint)e).GetRootVisualPoint();
            e.Handled = true;
        }

        private void OnMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (mouseRightButtonLocation == null)
                return;

            // Both points are compared in this control's coordinates, so any pointer movement
            // between press and release, however small, cancels the menu.
            Point p1 = mouseRightButtonLocation.GetPoint(this);
            Point p2 = e.GetPosition(this);
            mouseRightButtonLocation = null;

            Welnotec.Designers.Flows.ISelectableObject selectable = component as Welnotec.Designers.Flows.ISelectableObject;

            if (p1.X == p2.X &&
                p1.Y == p2.Y &&
                selectable != null
                )
            {
                selectable.ShowContextMenu();
                e.Handled = true;
            }
        }
        #endregion
    }
}
