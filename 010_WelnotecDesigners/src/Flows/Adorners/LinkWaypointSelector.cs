/*
 * Drag handle placed on one point of an arrow's point list that reports right-clicks on it.
 * Position centres the handle on that point in the panel's coordinates and returns false when it
 * cannot. A right-click is raised only when the right button is pressed on the template handle and
 * released at the same position.
 */
namespace Welnotec.Designers.Flows.Adorners
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    using NorbeTix.UI;
    using NorbeTix.UI.Adorners;
    using NorbeTix.UI.Controls;
    using NorbeTix.UI.Themes;

    public class LinkWaypointSelector : DragHandle, ISelfPositioningAdorner
    {
        internal FlowComponentLink Link { get; private set; }
        private Arrow arrow;
        private int pointIndex;

        public LinkWaypointSelector(Arrow arrow, int pointIndex)
        {
            if (arrow == null)
                throw new ArgumentNullException("arrow");
            // Built from an arrow alone, the selector has no link; the link constructor uses the
            // link's own arrow.
            this.Link = null;
            this.arrow = arrow;
            this.pointIndex = pointIndex;
            ThemeManager.SetStyleKey(this, "FlowLinkWaypointSelector");
        }
        public LinkWaypointSelector(FlowComponentLink link, int pointIndex)
        {
            if (link == null)
                throw new ArgumentNullException("link");
            this.Link = link;
            this.arrow = link.Arrow;
            this.pointIndex = pointIndex;
            ThemeManager.SetStyleKey(this, "FlowLinkWaypointSelector");
        }

        public Boolean Position(UIElement panel, UIElement target)
        {
            if (this.arrow == null)
                return false;
            PointCollection points = this.arrow.Points;
            // Out-of-range indexes, including negative ones, return false instead of throwing, as
            // do non-finite translated points.
            if (this.pointIndex < 0 || this.pointIndex >= points.Count)
                return false;

            GlobalPoint gloc = new GlobalPoint(this.arrow, points[this.pointIndex]);
            Point p = gloc.GetPoint(panel);
            if (Double.IsNaN(p.X) || Double.IsNaN(p.Y) || Double.IsInfinity(p.X) || Double.IsInfinity(p.Y))
                return false;

            // Example: with Width and Height of 10 and the point at (100, 50) in panel
            // coordinates, the handle is arranged at (95, 45, 10, 10).
            Arrange(new Rect(p.X - (Width / 2), p.Y - (Height / 2), Width, Height));
            return true;
        }

        public Int32 WaypointIndex { get { return this.pointIndex; } }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // handle comes from the base template and may be missing, in which case right-clicks
            // are never reported.
            if (handle != null)
            {
                handle.MouseRightButtonDown += OnHandleMouseRightButtonDown;
                handle.MouseRightButtonUp += OnHandleMouseRightButtonUp;
            }
        }

        public event Action<LinkWaypointSelector, GlobalPoint> RightClick;
        private void OnHandleMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Stored as a root-visual point so it can be read again in this control's coordinates
            // on release.
            this.mouseRightButtonDownLocation = e.GetRootVisualPoint();
            e.Handled = true;
        }
        private GlobalPoint mouseRightButtonDownLocation = null;
        private void OnHandleMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.mouseRightButtonDownLocation == null)
                return;
            if (this.RightClick == null)
                return;
            Point buttonDownPos = this.mouseRightButtonDownLocation.GetPoint(this);
            // Cleared before comparing, so a release without a fresh press does nothing.
            this.mouseRightButtonDownLocation = null;
            Point buttonUpPos = e.GetPosition(this);
            // Any movement between press and release, even a fraction of a unit, cancels the
            // click.
            if (buttonDownPos.X == buttonUpPos.X && buttonDownPos.Y == buttonUpPos.Y)
            {
                if (this.RightClick != null)
                    this.RightClick(this, (GlobalPoint)e);
                e.Handled = true;
            }
        }
    }
}
