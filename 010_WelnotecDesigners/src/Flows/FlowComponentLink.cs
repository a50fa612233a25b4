/*
 * Draws one connection between two flow steps as a styled Arrow whose point list has a fixed
 * shape: index 0 is the source port point, index 1 the source anchor, indexes 2 to Count-3 are
 * user waypoints, Count-2 is the target anchor and Count-1 the target port point.
 * StepConnectionData supplies the endpoints and saved waypoints. Refresh lays these into the
 * arrow, and RefreshPoints then recomputes the four port and anchor points from the current step
 * positions, optionally choosing the closest pair of ports first. Hit tests and the three-call
 * drag sequence (WaypointDragStart, WaypointDrag, WaypointDragEnd) let the user add, move, delete
 * or clear waypoints and re-attach either end, using the canvas, TempLinkLayer and
 * FlowDesignerContent found through ProviderExtenders. GetDisplayDataForUpdate and IsDirty turn
 * the arrow back into data to save.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Welnotec.Designers.Flows.Adorners;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Core;
using NorbeTix.UI.Logging;
using NorbeTix.UI.Themes;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.SL;
using DecisionsFramework.Utilities;
using ProviderExtenders = NorbeTix.UI.Providers.Extenders;

namespace Welnotec.Designers.Flows
{
    /// <summary>
    /// Selectable panel hosting a single Arrow child; it raises PropertyChanged for "Waypoints",
    /// "IsDirty" and the connection end properties as they change.
    /// </summary>
    public sealed class FlowComponentLink : Panel, ISelectableObject, INotifyPropertyChanged
    {
        /// <summary>
        /// Tolerance in the arrow's coordinate space used by every hit test here: a location counts
        /// as on a segment or on a point when it is within this distance of it.
        /// </summary>
        private const double MIN_DIST = 7.42;

        string flowSessionId;
        Arrow arrow;
        /// <summary>
        /// Live connection data; edits to ports, target step and waypoints are written straight
        /// into this object.
        /// </summary>
        StepConnectionData displayData;
        /// <summary>
        /// Clone taken whenever DisplayData is assigned; IsDirty compares its ConnectClosestPorts
        /// against the live data.
        /// </summary>
        StepConnectionData lastDisplayData = null;
        /// <summary>
        /// Explicit dirty flag set by the connection-end setters and cleared by UpdateDisplayData;
        /// when true it short-circuits the computed checks in IsDirty.
        /// </summary>
        bool isDirty = false;

        public FlowComponentLink(string flowSessionId)
        {
            this.MarkedForDeletion = false;
            this.flowSessionId = flowSessionId;
            // Hit testing is switched off for the panel; HitTest below tests points against the
            // arrow's segments instead.
            this.IsHitTestVisible = false;
            // The arrow is the only child; MeasureOverride and ArrangeOverride size it to the
            // panel.
            this.Children.Add(this.arrow = new Arrow());
            ThemeManager.SetStyleKey(this.arrow, "Arrow_FlowComponentLink");
            // RefreshPoints does nothing while no IFlowComponentHolder is provided for the link,
            // so the points are recomputed again once the link is loaded.
            this.Loaded += new RoutedEventHandler(OnFlowComponentLinkLoaded);
        }

        public FlowComponentLink(string flowSessionId, StepConnectionData displayData)
            : this(flowSessionId)
        {
            // Assigning through the property takes the baseline clone and fills the arrow's
            // points; displayData must not be null here because the setter clones it.
            DisplayData = displayData;
        }

        public FlowComponentLink(string arrowStyleKey, string flowSessionId, StepConnectionData displayData)
            : this(flowSessionId, displayData)
        {
            // Runs after the chained constructors, so this key replaces the default
            // "Arrow_FlowComponentLink" style key.
            ThemeManager.SetStyleKey(this.arrow, arrowStyleKey);
        }

        void OnFlowComponentLinkLoaded(object sender, RoutedEventArgs e)
        {
            RefreshPoints();
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            this.arrow.Measure(availableSize);
            // The panel asks for exactly the arrow's desired size.
            return this.arrow.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // The arrow is stretched over the whole arranged area from the origin, so arrow
            // coordinates and panel coordinates coincide.
            this.arrow.Arrange(new Rect(0, 0, finalSize.Width, finalSize.Height));
            return finalSize;
        }

        /// <summary>
        /// Recomputes the four fixed points (source port, source anchor, target anchor, target
        /// port) from the current position and size of both steps and leaves the waypoints between
        /// them untouched. It does nothing without display data or a provided canvas.
        /// </summary>
        internal void RefreshPoints()
        {
            IFlowComponentHolder designerCanvas = ProviderExtenders.GetProvidedStuff<IFlowComponentHolder>(this);
            if (displayData != null && designerCanvas != null)
            {
                // Any exception before the points are set, for example from a step id or port id
                // that resolves to null, is logged as a warning and leaves the arrow as it was.
                try
                {
                    FlowComponent fromComponent = designerCanvas.GetComponentById(displayData.FromId);
                    FlowComponent toComponent = designerCanvas.GetComponentById(displayData.ToId);

                    FlowComponentPort fromPort = null;
                    FlowComponentPort toPort = null;
                    // With explicit port numbers the ports are looked up by Id; FirstOrDefault
                    // yields null for an unknown number.
                    if (!displayData.ConnectClosestPorts)
                    {
                        fromPort = fromComponent.ConnectionPoints.FirstOrDefault(p => p.Id == this.displayData.FromPortNumber);
                        toPort = toComponent.ConnectionPoints.FirstOrDefault(p => p.Id == this.displayData.ToPortNumber);
                    }

                    // Tries every pair of source and target ports and keeps the pair whose
                    // positions are nearest in this link's coordinates; the strict comparison
                    // keeps the first pair found on a tie.
                    if (displayData.ConnectClosestPorts)
                    {
                        double distance = double.MaxValue;

                        GlobalRectangle fromComponentGlobalBounds = new GlobalRectangle(fromComponent);
                        GlobalRectangle toComponentGlobalBounds = new GlobalRectangle(toComponent);

                        foreach (FlowComponentPort fcFromPort in fromComponent.ConnectionPoints)
                        {
                            // Each candidate position is a GlobalRelativePoint on the step's
                            // bounds, given 0.0 in the first argument when PositionX is 0, the
                            // second when PositionY is 0, the third when PositionX is 1 and the
                            // fourth when PositionY is 1, and NaN otherwise.
                            GlobalPoint fromPortGlobalPosition = new GlobalRelativePoint(fromComponentGlobalBounds, fcFromPort.PositionX == 0 ? 0.0 : double.NaN, fcFromPort.PositionY == 0 ? 0.0 : double.NaN, fcFromPort.PositionX == 1 ? 0.0 : double.NaN, fcFromPort.PositionY == 1 ? 0.0 : double.NaN);
                            foreach (FlowComponentPort fcToPort in toComponent.ConnectionPoints)
                            {
                                GlobalPoint toPortGlobalPosition = new GlobalRelativePoint(toComponentGlobalBounds, fcToPort.PositionX == 0 ? 0.0 : double.NaN, fcToPort.PositionY == 0 ? 0.0 : double.NaN, fcToPort.PositionX == 1 ? 0.0 : double.NaN, fcToPort.PositionY == 1 ? 0.0 : double.NaN);

                                double portDistance = fromPortGlobalPosition.GetPoint(this).DistanceToPoint(toPortGlobalPosition.GetPoint(this));
                                if (portDistance < distance)
                                {
                                    distance = portDistance;
                                    fromPort = fcFromPort;
                                    toPort = fcToPort;
                                }
                            }
                        }

                        // A found pair is written back as fixed port numbers with
                        // ConnectClosestPorts cleared, and the designer saves the display data, so
                        // for this data the search runs only until it succeeds once.
                        if (fromPort != null && toPort != null)
                        {
                            displayData.ConnectClosestPorts = false;
                            displayData.FromPortNumber = fromPort.Id;
                            displayData.ToPortNumber = toPort.Id;

                            var designer = ProviderExtenders.GetProvidedStuff<FlowDesignerContent>(this);
                            if (designer != null)
                                designer.SaveFlowElementsDisplayData(true);
                        }
                    }

                    // A successful search has just cleared ConnectClosestPorts, so in every path
                    // that reaches here the ports are looked up again by the stored numbers.
                    if (!displayData.ConnectClosestPorts || fromPort == null || toPort == null)
                    {
                        fromPort = fromComponent.ConnectionPoints.FirstOrDefault(p => p.Id == this.displayData.FromPortNumber);
                        toPort = toComponent.ConnectionPoints.FirstOrDefault(p => p.Id == this.displayData.ToPortNumber);
                    }

                    StepDisplayData fromData = fromComponent.CurrentDisplayData;
                    StepDisplayData toData = toComponent.CurrentDisplayData;
                    // Port points are proportional positions on the step rectangle: a step at
                    // X=200 with width 120 and a port at PositionX 0.5 gives X = 200 + 120 * 0.5 =
                    // 260.
                    Point fromPoint = new Point(fromData.X + fromData.Width * fromPort.PositionX, fromData.Y + fromData.Height * fromPort.PositionY);
                    Point toPoint = new Point(toData.X + toData.Width * toPort.PositionX, toData.Y + toData.Height * toPort.PositionY);

                    // Each anchor starts on its port point and is shifted 24 units according to
                    // the port's alignment, giving the arrow a straight stub at each end before
                    // any waypoints.
                    Point fromAnchorPoint = fromPoint;
                    Point toAnchorPoint = toPoint;

                    // Left-aligned ports move the anchor 24 units to the right and right-aligned
                    // ports 24 to the left; a Left port at X=100 gets its anchor at X=124. Other
                    // alignments leave X unchanged.
                    if (fromPort.HorizontalAlignment == HorizontalAlignment.Left)
                        fromAnchorPoint.X = fromAnchorPoint.X + 24;
                    else if (fromPort.HorizontalAlignment == HorizontalAlignment.Right)
                        fromAnchorPoint.X = fromAnchorPoint.X - 24;

                    // Vertically, Top moves the anchor 24 down and Bottom moves it 24 up.
                    if (fromPort.VerticalAlignment == VerticalAlignment.Top)
                        fromAnchorPoint.Y = fromAnchorPoint.Y + 24;
                    else if (fromPort.VerticalAlignment == VerticalAlignment.Bottom)
                        fromAnchorPoint.Y = fromAnchorPoint.Y - 24;

                    if (toPort.HorizontalAlignment == HorizontalAlignment.Left)
                        toAnchorPoint.X = toAnchorPoint.X + 24;
                    else if (toPort.HorizontalAlignment == HorizontalAlignment.Right)
                        toAnchorPoint.X = toAnchorPoint.X - 24;

                    if (toPort.VerticalAlignment == VerticalAlignment.Top)
                        toAnchorPoint.Y = toAnchorPoint.Y + 24;
                    else if (toPort.VerticalAlignment == VerticalAlignment.Bottom)
                        toAnchorPoint.Y = toAnchorPoint.Y - 24;

                    // The non-short-circuit | makes all four SetPoint calls run. The target
                    // indexes follow the fixed layout: with 4 points they are 2 and 3, with 6
                    // points 4 and 5; Math.Max keeps them at 2 and 3 when the arrow holds fewer
                    // than 4 points.
                    bool result =
                        this.arrow.SetPoint(0, fromPoint) |
                        this.arrow.SetPoint(1, fromAnchorPoint) |
                        this.arrow.SetPoint(Math.Max(2, arrow.Points.Count - 2), toAnchorPoint) |
                        this.arrow.SetPoint(Math.Max(3, arrow.Points.Count - 1), toPoint);
                }
                catch (Exception e)
                {
                    e.LogWarning();
                }
            }
        }

        internal void Invalidate()
        {
            this.arrow.Invalidate();
        }

        /// <summary>
        /// True when the component is either end of this connection, matched by FlowStepId; false
        /// without data or without a component.
        /// </summary>
        internal bool IsLinkedTo(FlowComponent component)
        {
            if (this.displayData == null || component == null)
                return false;
            return this.displayData.FromId == component.FlowStepId || this.displayData.ToId == component.FlowStepId;
        }

        /// <summary>
        /// Convenience overload that discards the matched point.
        /// </summary>
        internal bool HitTest(Point point)
        {
            GlobalPoint targetPoint;
            return this.HitTest(point, out targetPoint);
        }

        /// <summary>
        /// Tests a point, in the arrow's coordinates since it is compared directly with
        /// arrow.Points, against each segment in order and returns on the first one within MIN_DIST
        /// rather than the nearest. targetPoint receives the closest point on that segment as a
        /// GlobalPoint on the arrow.
        /// </summary>
        internal bool HitTest(Point point, out GlobalPoint targetPoint)
        {
            targetPoint = null;
            if (this.arrow == null)
                return false;
            Point[] points = this.arrow.Points.ToArray();
            if (points == null || points.Length == 0)
                return false;
            double dist = FlowComponentLink.MIN_DIST;
            Point test = point;
            for (int x = 0; x <= points.Length - 2; x++)
            {
                // Cheap rejection first: the segment's bounding box grown by MIN_DIST on every
                // side; only points inside it get the exact distance-to-segment test.
                double minx = Math.Min(points[x].X, points[x + 1].X) - dist;
                double maxx = Math.Max(points[x].X, points[x + 1].X) + dist;
                double miny = Math.Min(points[x].Y, points[x + 1].Y) - dist;
                double maxy = Math.Max(points[x].Y, points[x + 1].Y) + dist;
                if (test.X < minx || test.X > maxx || test.Y < miny || test.Y > maxy)
                    continue;

                Point p;
                if (test.DistanceToSegment(points[x], points[x + 1], out p) <= dist)
                {
                    targetPoint = new GlobalPoint(arrow, p);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the index of the point the user grabbed, inserting a new point when needed, or
        /// null when the location is on no segment. Near an existing end of the first hit segment
        /// that point is selected; elsewhere on the segment a point is inserted after its start.
        /// </summary>
        int? AddOrSelectPoint(GlobalPoint point)
        {
            if (this.arrow == null)
                return null;
            PointCollection points = this.arrow.Points;
            if (points == null || points.Count == 0)
                return null;
            double dist = FlowComponentLink.MIN_DIST;
            Point test = point.GetPoint(this.arrow);
            Point p;
            int index = -1;
            for (int x = 0; x <= points.Count - 2; x++)
            {
                if (test.DistanceToSegment(points[x], points[x + 1], out p) <= dist)
                {
                    if (test.DistanceToPoint(points[x]) < dist)
                    {
                        index = x;
                        break;
                    }
                    if (test.DistanceToPoint(points[x + 1]) < dist)
                    {
                        index = x + 1;
                        break;
                    }
                    points.Insert(x + 1, test);
                    index = x + 1;
                    break;
                }
            }
            // Indexes 0 and 1 are the source port and anchor and are not dragged, so a new
            // waypoint is inserted at index 2 instead. For a 4-point arrow grabbed near the source
            // anchor, index 1 becomes a new point at 2 and the arrow has 5 points.
            if (index != -1 && index <= this.BeginPointIndex)
            {
                points.Insert(this.BeginPointIndex + 1, test);
                index = this.BeginPointIndex + 1;
            }
            // Likewise for the target anchor and port: the new point is inserted at EndPointIndex,
            // pushing the anchor and port one place later, and that index is returned.
            if (index != -1 && index >= this.EndPointIndex)
            {
                index = this.EndPointIndex;
                points.Insert(this.EndPointIndex, test);
            }
            return (index == -1) ? null : (int?)index;
        }

        /// <summary>
        /// True when the point is within MIN_DIST of the first segment (source port to source
        /// anchor) but farther than MIN_DIST from the anchor, so grabbing near the anchor itself
        /// creates a waypoint instead of moving the connection start.
        /// </summary>
        bool IsOnStartSegment(GlobalPoint point)
        {
            PointCollection points = this.arrow.Points;
            if (points == null || points.Count <= 1)
                return false;
            Point test = point.GetPoint(this.arrow);
            return test.DistanceToSegment(points[0], points[1]) < FlowComponentLink.MIN_DIST && test.DistanceToPoint(points[1]) > FlowComponentLink.MIN_DIST;
        }

        /// <summary>
        /// Mirror of IsOnStartSegment for the last segment, excluding the neighbourhood of the
        /// target anchor.
        /// </summary>
        bool IsOnEndSegment(GlobalPoint point)
        {
            PointCollection points = this.arrow.Points;
            if (points == null || points.Count <= 1)
                return false;
            Point test = point.GetPoint(this.arrow);
            return test.DistanceToSegment(points[points.Count - 2], points[points.Count - 1]) < FlowComponentLink.MIN_DIST && test.DistanceToPoint(points[points.Count - 2]) > FlowComponentLink.MIN_DIST;
        }

        /// <summary>
        /// Like AddOrSelectPoint without modifying the arrow: on the first segment within MIN_DIST
        /// it returns the index of a nearby end of that segment, or null if the point is on the
        /// segment but near neither end; later segments are not examined in that case.
        /// </summary>
        internal int? SelectPoint(GlobalPoint point)
        {
            if (this.arrow == null)
                return null;
            PointCollection points = this.arrow.Points;
            if (points == null || points.Count == 0)
                return null;
            double dist = FlowComponentLink.MIN_DIST;
            Point test = point.GetPoint(this.arrow);
            Point p;
            int x = 0;
            while (x <= points.Count - 2)
            {
                if (test.DistanceToSegment(points[x], points[x + 1], out p) <= dist)
                {
                    if (test.DistanceToPoint(points[x]) < dist)
                        return x;
                    if (test.DistanceToPoint(points[x + 1]) < dist)
                        return x + 1;
                    return null;
                }
                else
                {
                    x++;
                }
            }
            return null;
        }

        /// <summary>
        /// Moves one point and raises "Waypoints" only when SetPoint reports a change;
        /// RefreshPoints then resets the four fixed points from the step positions before "IsDirty"
        /// is raised.
        /// </summary>
        void SetWaypoint(int index, GlobalPoint point)
        {
            bool result = this.arrow.SetPoint(index, point.GetPoint(this.arrow));
            if (result)
                OnPropertyChanged("Waypoints");
            this.RefreshPoints();
            OnPropertyChanged("IsDirty");
        }

        /// <summary>
        /// Removing index 2 repeatedly deletes every waypoint and keeps the 4 fixed points, which
        /// RefreshPoints then repositions.
        /// </summary>
        internal void ClearWaypoints()
        {
            while (arrow.Points.Count > 4)
                this.arrow.RemovePointAt(2);
            this.RefreshPoints();
            OnPropertyChanged("IsDirty");
            OnPropertyChanged("Waypoints");
        }

        /// <summary>
        /// Rejects the two points at each end (port point and anchor); any other index is accepted.
        /// </summary>
        internal bool CanDeleteWaypoint(int waypointIndex)
        {
            if (waypointIndex == 0 || waypointIndex == 1 || waypointIndex == arrow.Points.Count - 2 || waypointIndex == arrow.Points.Count - 1)
                return false;
            return true;
        }

        internal bool HasDeletableWaypoints
        {
            // More than the 4 fixed points means at least one waypoint exists.
            get { return this.arrow.Points.Count > 4; }
        }

        internal void DeleteWaypoint(int waypointIndex)
        {
            // Throws for a fixed point index, so callers check CanDeleteWaypoint first.
            if (!CanDeleteWaypoint(waypointIndex))
                throw new ArgumentOutOfRangeException("waypointIndex");
            this.arrow.RemovePointAt(waypointIndex);
            this.RefreshPoints();
            OnPropertyChanged("IsDirty");
            OnPropertyChanged("Waypoints");
        }

        int BeginPointIndex
        {
            // Index of the source anchor, the last fixed point at the start.
            get { return 1; }
        }

        int EndPointIndex
        {
            // Index of the target anchor; it shifts as waypoints are added or removed.
            get { return this.arrow.Points.Count - 2; }
        }

        GlobalPoint StartPoint
        {
            get
            {
                PointCollection points = this.arrow.Points;
                // Falls back to the root visual's origin when the arrow has no points.
                if (points == null || points.Count == 0)
                    return new GlobalPoint(Application.Current.RootVisual, new Point(0, 0));
                return new GlobalPoint(this.arrow, points[0]);
            }
        }
        internal GlobalPoint StartAnchorPoint
        {
            get
            {
                PointCollection points = this.arrow.Points;
                // The anchor at index 1, with the same origin fallback when fewer than 2 points
                // exist.
                if (points == null || points.Count < 2)
                    return new GlobalPoint(Application.Current.RootVisual, new Point(0, 0));
                return new GlobalPoint(this.arrow, points[1]);
            }
        }

        internal GlobalPoint FirstWaypoint
        {
            get
            {
                PointCollection points = this.arrow.Points;
                // Point 2 once at least 4 points exist; with exactly 4 that is the target anchor,
                // since there are no waypoints. With fewer, the start anchor is returned.
                if (points == null || points.Count < 4)
                    return this.StartAnchorPoint;
                return new GlobalPoint(this.arrow, points[2]);
            }
        }

        GlobalPoint EndPoint
        {
            get
            {
                PointCollection points = this.arrow.Points;
                // Last point, the target port position, with the origin fallback.
                if (points == null || points.Count == 0)
                    return new GlobalPoint(Application.Current.RootVisual, new Point(0, 0));
                return new GlobalPoint(this.arrow, points[points.Count - 1]);
            }
        }

        internal GlobalPoint EndAnchorPoint
        {
            get
            {
                PointCollection points = this.arrow.Points;
                // Second-to-last point, the target anchor, with the origin fallback.
                if (points == null || points.Count < 2)
                    return new GlobalPoint(Application.Current.RootVisual, new Point(0, 0));
                return new GlobalPoint(this.arrow, points[points.Count - 2]);
            }
        }

        internal GlobalPoint LastWaypoint
        {
            get
            {
                PointCollection points = this.arrow.Points;
                // Point at Count-3 once at least 4 points exist; with exactly 4 that is index 1,
                // the start anchor.
                if (points == null || points.Count < 4)
                    return this.EndAnchorPoint;
                return new GlobalPoint(this.arrow, points[points.Count - 3]);
            }
        }

        /// <summary>
        /// Drag state shared by the three drag methods: the mode chosen on the first move, the
        /// arrow index being moved in Point mode, and the previous pointer position. A null
        /// lastDragPoint means no drag is in progress or it was abandoned.
        /// </summary>
        WaypointDragMode dragMode = WaypointDragMode.None;
        int? waypointToDrag = null;
        GlobalPoint lastDragPoint = null;

        /// <summary>
        /// Begins a drag; the mode is not chosen here but on the first WaypointDrag that moves away
        /// from this press position, and the choice is made from the press position.
        /// </summary>
        internal void WaypointDragStart(GlobalPoint point)
        {
            this.dragMode = WaypointDragMode.None;
            this.waypointToDrag = null;
            this.lastDragPoint = point;
        }

        internal void WaypointDrag(GlobalPoint point)
        {
            // Ignores calls before WaypointDragStart, after an abandoned start, or without
            // movement.
            if (this.lastDragPoint == null || point.Equals(this.lastDragPoint))
                return;

            // First real movement: a press on the first segment moves the connection's start, on
            // the last segment its end, and anywhere else grabs or creates a waypoint.
            if (this.dragMode == WaypointDragMode.None)
            {
                TempLinkLayer tempLinkLayer = ProviderExtenders.GetProvidedStuff<TempLinkLayer>(this);
                IFlowComponentHolder designerCanvas = ProviderExtenders.GetProvidedStuff<IFlowComponentHolder>(this);
                if (this.IsOnStartSegment(this.lastDragPoint))
                {
                    this.dragMode = WaypointDragMode.StartPoint;
                    // Only the source step is offered as an outbound candidate, so a start drag
                    // can change the port but not the step.
                    if (tempLinkLayer != null && designerCanvas != null)
                        tempLinkLayer.Initialize(string.Empty, new FlowComponent[] { designerCanvas.GetComponentById(this.ConnectionFromStepId) }, TempLinkLayerDirection.Outbound);
                    this.Visibility = System.Windows.Visibility.Collapsed;
                }
                else if (this.IsOnEndSegment(this.lastDragPoint))
                {
                    this.dragMode = WaypointDragMode.EndPoint;
                    // Every step except the source is offered as an inbound target.
                    if (tempLinkLayer != null && designerCanvas != null)
                        tempLinkLayer.Initialize(string.Empty, designerCanvas.GetComponents().Where(fc => fc.FlowStepId != this.ConnectionFromStepId), TempLinkLayerDirection.Inbound);
                    // The link is hidden while the temporary link is drawn; WaypointDragEnd makes
                    // it visible again.
                    this.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    this.waypointToDrag = this.AddOrSelectPoint(this.lastDragPoint);
                    // No segment under the press: lastDragPoint is cleared so every further move
                    // returns early until the next WaypointDragStart.
                    if (!this.waypointToDrag.HasValue)
                    {
                        this.lastDragPoint = null;
                        return;
                    }
                    this.dragMode = WaypointDragMode.Point;
                }
                if (designerCanvas != null)
                    designerCanvas.HideAdorners();
            }

            if (this.dragMode == WaypointDragMode.StartPoint)
            {
                TempLinkLayer tempLinkLayer = ProviderExtenders.GetProvidedStuff<TempLinkLayer>(this);
                if (tempLinkLayer != null)
                    tempLinkLayer.ShowTempLink(point, this.EndPoint);
            }
            else if (this.dragMode == WaypointDragMode.EndPoint)
            {
                TempLinkLayer tempLinkLayer = ProviderExtenders.GetProvidedStuff<TempLinkLayer>(this);
                if (tempLinkLayer != null)
                    tempLinkLayer.ShowTempLink(this.StartPoint, point);
            }
            else if (this.dragMode == WaypointDragMode.Point)
            {
                // Neighbours before and after the dragged waypoint; AddOrSelectPoint leaves the
                // index after the source anchor and before the target anchor, so both exist.
                Point p = this.arrow.GetPoint(this.waypointToDrag.Value - 1);
                Point n = this.arrow.GetPoint(this.waypointToDrag.Value + 1);
                Point np = point.GetPoint(this.arrow);

                Point? snapX1 = null;
                Point? snapX2 = null;
                Point? snapY1 = null;
                Point? snapY2 = null;

                // Snaps each axis to a neighbour within 10 units, checking the previous point then
                // the next; the first snap lowers the threshold, so the second applies only when
                // closer. With p.X=100, n.X=105 and np.X=103, |100-103|=3 snaps to 100 and sets
                // the threshold to 3, then |105-100|=5 is not below 3, so X stays 100. The cast
                // truncates the threshold to whole units.
                int threshold = 10;
                if (Math.Abs(p.X - np.X) < threshold)
                {
                    threshold = (int)Math.Abs(p.X - np.X);
                    np.X = p.X;
                    snapX1 = p;
                }
                if (Math.Abs(n.X - np.X) < threshold)
                {
                    threshold = (int)Math.Abs(n.X - np.X);
                    np.X = n.X;
                    snapX1 = n;
                }

                // The threshold is reset for the Y axis, which snaps independently of X.
                threshold = 10;
                if (Math.Abs(p.Y - np.Y) < threshold)
                {
                    threshold = (int)Math.Abs(p.Y - np.Y);
                    np.Y = p.Y;
                    snapY1 = p;
                }
                if (Math.Abs(n.Y - np.Y) < threshold)
                {
                    threshold = (int)Math.Abs(n.Y - np.Y);
                    np.Y = n.Y;
                    snapY1 = n;
                }

                // The second point of each snap line is the moved waypoint itself, so both always
                // have a value, while snapX1 and snapY1 stay null when no snap happened.
                snapX2 = snapY2 = np;

                var designer = ProviderExtenders.GetProvidedStuff<FlowDesignerContent>(this);
                if (designer != null)
                {
                    // All snap points are converted from arrow coordinates into the designer's
                    // presenter coordinates.
                    designer.UpdateSnapLines(snapX1.HasValue ? new GlobalPoint(arrow, snapX1.Value).GetPoint(designer.presenter) : (Point?)null,
                        snapX2.HasValue ? new GlobalPoint(arrow, snapX2.Value).GetPoint(designer.presenter) : (Point?)null,
                        snapY1.HasValue ? new GlobalPoint(arrow, snapY1.Value).GetPoint(designer.presenter) : (Point?)null,
                        snapY2.HasValue ? new GlobalPoint(arrow, snapY2.Value).GetPoint(designer.presenter) : (Point?)null);
                }

                this.SetWaypoint(this.waypointToDrag.Value, new GlobalPoint(this.arrow, np));
            }
            // Remembered so an identical next position is skipped.
            this.lastDragPoint = point;
        }

        /// <summary>
        /// Ends a drag. In a start or end drag the port highlighted at the drop point becomes the
        /// new connection end; after any active mode the link, adorners and snap lines are
        /// restored, and the drag state is reset in every case.
        /// </summary>
        internal void WaypointDragEnd(GlobalPoint point)
        {
            if (this.dragMode == WaypointDragMode.EndPoint)
            {
                TempLinkLayer tempLinkLayer = ProviderExtenders.GetProvidedStuff<TempLinkLayer>(this);
                if (tempLinkLayer != null)
                {
                    // Highlighting at the drop point selects the port found there; without one,
                    // the connection is left unchanged.
                    tempLinkLayer.HighlightAtPoint(point);
                    Storage<FlowComponent, int> highlightedPort = tempLinkLayer.GetHighlightedPort();
                    if (highlightedPort != null && highlightedPort.First != null)
                    {
                        // Retargets both step and port, which sets the dirty flag; the waypoints
                        // are then cleared and the display data saved at once.
                        ConnectionToStepId = highlightedPort.First.FlowStepId;
                        ConnectionToPortNumber = highlightedPort.Second;
                        ClearWaypoints();

                        var desginer = ProviderExtenders.GetProvidedStuff<FlowDesignerContent>(this);
                        if (desginer != null)
                            desginer.SaveFlowElementsDisplayData(true);
                    }
                }
            }
            else if (this.dragMode == WaypointDragMode.StartPoint)
            {
                TempLinkLayer tempLinkLayer = ProviderExtenders.GetProvidedStuff<TempLinkLayer>(this);
                if (tempLinkLayer != null)
                {
                    tempLinkLayer.HighlightAtPoint(point);
                    Storage<FlowComponent, int> highlightedPort = tempLinkLayer.GetHighlightedPort();
                    if (highlightedPort != null && highlightedPort.First != null)
                    {
                        // Only the port number changes here, because the start drag offered only
                        // the source step.
                        ConnectionFromPortNumber = highlightedPort.Second;
                        ClearWaypoints();

                        var desginer = ProviderExtenders.GetProvidedStuff<FlowDesignerContent>(this);
                        if (desginer != null)
                            desginer.SaveFlowElementsDisplayData(true);
                    }
                }
            }
            // Undoes what the first WaypointDrag did: shows the hidden link and the adorners,
            // clears the temporary link and removes the snap lines.
            if (this.dragMode != WaypointDragMode.None)
            {
                this.Visibility = System.Windows.Visibility.Visible;
                IFlowComponentHolder designerCanvas = ProviderExtenders.GetProvidedStuff<IFlowComponentHolder>(this);
                if (designerCanvas != null)
                    designerCanvas.ShowAdorners();
                TempLinkLayer tempLinkLayer = ProviderExtenders.GetProvidedStuff<TempLinkLayer>(this);
                if (tempLinkLayer != null)
                    tempLinkLayer.Clear();
                var designer = ProviderExtenders.GetProvidedStuff<FlowDesignerContent>(this);
                if (designer != null)
                    designer.UpdateSnapLines(null, null, null, null);
            }
            this.dragMode = WaypointDragMode.None;
            this.waypointToDrag = null;
            this.lastDragPoint = null;
        }

        internal StepConnectionData DisplayData
        {
            get => displayData;
            // Takes a baseline clone for IsDirty and rebuilds the arrow; null is not accepted
            // since it is cloned.
            private set
            {
                displayData = value;
                lastDisplayData = displayData.Clone();
                Refresh();
            }
        }

        /// <summary>
        /// Replaces the data and clears the explicit dirty flag; null is ignored.
        /// </summary>
        internal void UpdateDisplayData(StepConnectionData data)
        {
            if (data == null) return;
            DisplayData = data;
            IsDirty = false;
        }

        /// <summary>
        /// Rebuilds the arrow's points from the data, calling itself on the UI thread first when
        /// invoked from another thread.
        /// </summary>
        void Refresh()
        {
            if (!SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.Send(Refresh);
                return;
            }

            this.arrow.Label = this.displayData.PathName;

            // Two placeholders before and two after the stored waypoints fill the slots of the
            // port points and anchors, which RefreshPoints overwrites; 3 saved waypoints give 7
            // points.
            List<StepConnectionWaypointData> waypoints = new List<StepConnectionWaypointData>(this.displayData.Waypoints ?? new StepConnectionWaypointData[0]);
            waypoints.Insert(0, new StepConnectionWaypointData());
            waypoints.Insert(0, new StepConnectionWaypointData());
            waypoints.Add(new StepConnectionWaypointData());
            waypoints.Add(new StepConnectionWaypointData());

            PointCollection points = this.arrow.Points;
            // Clears only when the arrow has more points than needed, so stale extra points do not
            // remain; otherwise SetPoint overwrites the existing points in place.
            if (points.Count > waypoints.Count)
                points.Clear();

            for (int x = 0; x < waypoints.Count; x++)
                this.arrow.SetPoint(x, new Point(waypoints[x].X, waypoints[x].Y));

            this.RefreshPoints();
        }

        /// <summary>
        /// Copies the arrow's current waypoints into the live data and returns a clone for saving;
        /// because the live data now matches the arrow, IsDirty's waypoint comparison reports no
        /// change afterwards.
        /// </summary>
        public StepConnectionData GetDisplayDataForUpdate()
        {
            if (displayData == null)
                return null;
            displayData.Waypoints = GetWaypointData();
            return displayData.Clone();
        }

        /// <summary>
        /// Reads only indexes 2 to Count-3, the waypoints between the anchors, truncating
        /// coordinates to int; an arrow with 6 points yields the points at 2 and 3.
        /// </summary>
        StepConnectionWaypointData[] GetWaypointData()
        {
            List<StepConnectionWaypointData> points = new List<StepConnectionWaypointData>();
            PointCollection collection = this.arrow.Points;
            for (int x = 2; x < collection.Count - 2; x++)
            {
                Point p = collection[x];
                points.Add(new StepConnectionWaypointData { X = (int)p.X, Y = (int)p.Y });
            }
            return points.ToArray();
        }

        public bool IsDirty
        {
            get
            {
                // Checks run in order: a link marked for deletion is never dirty, the explicit
                // flag wins next, and data without a ConnectionId is never dirty.
                if (MarkedForDeletion)
                    return false;
                if (isDirty)
                    return isDirty;
                if (displayData == null || string.IsNullOrEmpty(displayData.ConnectionId))
                    return false;
                // A missing baseline or a changed ConnectClosestPorts flag counts as dirty, as
                // when RefreshPoints has resolved the closest ports after the baseline was taken.
                if (lastDisplayData == null || lastDisplayData.ConnectClosestPorts != displayData.ConnectClosestPorts)
                    return true;
                // Finally compares the stored waypoints with the arrow's current ones by X and Y,
                // so moving, adding or removing a waypoint makes the link dirty.
                StepConnectionWaypointData[] currentWaypoints = GetWaypointData();
                return !ArrayUtilities.AreEqual(displayData.Waypoints, currentWaypoints, (a, b) => a.X == b.X && a.Y == b.Y);
            }
            // Setting only stores the flag; no PropertyChanged is raised here, so the methods that
            // change state raise "IsDirty" themselves.
            set { isDirty = value; }
        }

        #region ISelectableObject Members

        public UIElement View
        {
            // The link is its own view.
            get { return this; }
        }

        public bool Selected
        {
            // Selection state lives on the arrow.
            get { return this.arrow.Selected; }
            set { this.arrow.Selected = value; }
        }

        public Welnotec.Designers.Flows.Adorners.IAdornerManagerFactory AdornerManagerFactory
        {
            get
            {
                // Created on first use and cached in adornerFactory.
                if (this.adornerFactory == null)
                    this.adornerFactory = new Adorners.LinkAdornerManagerFactory();
                return this.adornerFactory;
            }
        }

        public ContextBuilder ContextBuilder
        {
            // This link provides no ContextBuilder.
            get { return null; }
        }

        IAdornerManagerFactory adornerFactory = null;

        public void ShowContextMenu()
        {
            // Shows the link's action menu anchored by SegmentCenterPoint on the arrow's segment
            // 1; "clear waypoints" is disabled when there are no waypoints.
            ContextMenuView contextMenu = new ContextMenuView(new ContextMenuItem[] {
				new ContextMenuItem("clear waypoints", "/welnotec.designer;component/flows/adorners/step_delete.png", this.OnClearWaypointsClick) {
                    Disabled = !HasDeletableWaypoints
                },
				ContextMenuItem.SeparatorItem,
				new ContextMenuItem("delete", "/welnotec.designer;component/flows/adorners/delete.png", this.OnDeleteLinkClick)
			})
			{
				HorizontalAlignment = HorizontalAlignment.Right, 
				VerticalAlignment = VerticalAlignment.Center, 
				StickTo = new SegmentCenterPoint(this.Arrow, 1), 
				HasIcons = true,
                HasCloseButton = true,
                HasRightConnector = true,
                Title = "Actions",
                AutoCloseMenu = true,
                AutoHideMenu = true
			};
            contextMenu.Show();
        }
        public ContextMenuView ShowContextMenu(int waypointIndex)
        {
            // Waypoint menu anchored at the given point index; the index travels in the item's Tag
            // to OnDeleteWaypointClick, and the menu is returned to the caller.
            ContextMenuView contextMenu = new ContextMenuView(new ContextMenuItem[] {
				new ContextMenuItem("delete waypoint", "/welnotec.designer;component/flows/adorners/step_delete.png", this.OnDeleteWaypointClick) {
                    Tag = waypointIndex,
                    Disabled = !CanDeleteWaypoint(waypointIndex)},
				new ContextMenuItem("clear waypoints", "/welnotec.designer;component/flows/adorners/step_delete.png", this.OnClearWaypointsClick) {
                    Disabled = !HasDeletableWaypoints
                },
				ContextMenuItem.SeparatorItem,
				new ContextMenuItem("delete", "/welnotec.designer;component/flows/adorners/delete.png", this.OnDeleteLinkClick)
			})
			{
				HorizontalAlignment = HorizontalAlignment.Right, 
				VerticalAlignment = VerticalAlignment.Center, 
				StickTo = new PolylinePoint(this.Arrow, this.Arrow.Points, waypointIndex), 
				HasIcons = true,
                HasCloseButton = true,
                HasRightConnector = true,
                Title = "Actions",
                AutoCloseMenu = true,
                AutoHideMenu = true
			};
            contextMenu.Show();
            return contextMenu;
        }
        void OnClearWaypointsClick(ContextMenuItem item)
        {
            this.ClearWaypoints();
        }
        void OnDeleteWaypointClick(ContextMenuItem item)
        {
            // Ignores items without an int Tag and rechecks the index, so DeleteWaypoint's
            // exception is not raised from the menu.
            if (item == null || item.Tag == null || item.Tag is int == false)
                return;
            int index = (int)item.Tag;
            if (CanDeleteWaypoint(index))
                DeleteWaypoint(index);
        }
        void OnDeleteLinkClick(ContextMenuItem item)
        {
            // Removal is left to the designer; nothing happens when none is provided.
            FlowDesignerContent designer = ProviderExtenders.GetProvidedStuff<FlowDesignerContent>(this);
            if (designer != null)
                designer.RemoveFlowComponentLink(this);
        }

        #endregion

        #region IFlowComponentLink Members

        public Arrow Arrow
        {
            get { return this.arrow; }
        }

        public string FlowStepConnectionId
        {
            // These getters return string.Empty, or -1 for port numbers, when there is no display
            // data.
            get { return displayData != null ? displayData.ConnectionId : string.Empty; }
        }

        public string ConnectionFromStepId
        {
            get { return this.displayData != null ? displayData.FromId : string.Empty; }
        }

        public string ConnectionFromStepPath
        {
            get { return this.displayData != null ? displayData.PathName : string.Empty; }
        }

        public int ConnectionFromPortNumber
        {
            get { return this.displayData != null ? displayData.FromPortNumber : -1; }
            private set
            {
                // No-op without data or when unchanged; otherwise it edits the live data, sets the
                // dirty flag and raises the property's notification. The two setters below follow
                // the same rule.
                if (this.displayData == null || this.displayData.FromPortNumber == value)
                    return;
                displayData.FromPortNumber = value;
                IsDirty = true;
                OnPropertyChanged("ConnectionFromPortNumber");
            }
        }

        public string ConnectionToStepId
        {
            get { return this.displayData != null ? displayData.ToId : string.Empty; }
            private set
            {
                if (this.displayData == null || this.displayData.ToId == value)
                    return;
                this.displayData.ToId = value;
                IsDirty = true;
                OnPropertyChanged("ConnectionToStepId");
            }
        }

        public int ConnectionToPortNumber
        {
            get { return this.displayData != null ? displayData.ToPortNumber : -1; }
            private set
            {
                if (this.displayData == null || this.displayData.ToPortNumber == value)
                    return;
                this.displayData.ToPortNumber = value;
                IsDirty = true;
                OnPropertyChanged("ConnectionToPortNumber");
            }
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged(string propertyName)
        {
            // Raised only when there are subscribers.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        internal bool IsStartOrEndPoint(int waypointIndex)
        {
            // True for the port point and anchor at either end, and for any index beyond the
            // target anchor.
            return waypointIndex <= BeginPointIndex || waypointIndex >= EndPointIndex;
        }

        /// <summary>
        /// While true, IsDirty reports false.
        /// </summary>
        internal bool MarkedForDeletion { get; set; }

        /// <summary>
        /// Moves the first waypoint's X only when a waypoint exists (more than 4 points), keeping
        /// its Y, then reports whether the path now reverses at the start anchor; the report is
        /// computed even when nothing moved.
        /// </summary>
        internal bool SetFirstWaypointX(GlobalPoint value)
        {
            PointCollection points = this.arrow.Points;
            if (points != null && points.Count > 4)
            {
                this.arrow.SetPoint(2, new Point(value.GetPoint(this.arrow).X, points[2].Y));
            }
            return TestFirstWaypoint(points);
        }

        /// <summary>
        /// Same as SetFirstWaypointX for Y, keeping X.
        /// </summary>
        internal bool SetFirstWaypointY(GlobalPoint value)
        {
            PointCollection points = this.arrow.Points;
            if (points != null && points.Count > 4)
            {
                this.arrow.SetPoint(2, new Point(points[2].X, value.GetPoint(this.arrow).Y));
            }
            return TestFirstWaypoint(points);
        }

        // test if the path turns back on itself at the start anchor
        bool TestFirstWaypoint(PointCollection points)
        {
            // Points 0, 1 and 2 on one vertical line with point 1 below both or above both means
            // the path goes out and comes back: (0,0), (0,24), (0,10) returns true. At least 3
            // points are required.
            if (points[0].X == points[1].X && points[1].X == points[2].X)
            {
                if ((points[0].Y < points[1].Y && points[1].Y > points[2].Y) || (points[0].Y > points[1].Y && points[1].Y < points[2].Y))
                {
                    return true;
                }
            }
            // The same test for a horizontal line, comparing X.
            if (points[0].Y == points[1].Y && points[1].Y == points[2].Y)
            {
                if ((points[0].X < points[1].X && points[1].X > points[2].X) || (points[0].X > points[1].X && points[1].X < points[2].X))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Mirror of SetFirstWaypointX for the last waypoint at Count-3, tested at the target
        /// anchor.
        /// </summary>
        internal bool SetLastWaypointX(GlobalPoint value)
        {
            PointCollection points = this.arrow.Points;
            if (points != null && points.Count > 4)
            {
                arrow.SetPoint(points.Count - 3,
                    new Point(value.GetPoint(this.arrow).X, points[points.Count - 3].Y));
            }
            return TestLastWaypoint(points);
        }

        /// <summary>
        /// Mirror of SetFirstWaypointY for the last waypoint.
        /// </summary>
        internal bool SetLastWaypointY(GlobalPoint value)
        {
            PointCollection points = this.arrow.Points;
            if (points != null && points.Count > 4)
            {
                arrow.SetPoint(points.Count - 3,
                    new Point(points[points.Count - 3].X, value.GetPoint(this.arrow).Y));
            }
            return TestLastWaypoint(points);
        }

        // test if the path turns back on itself at the end anchor
        bool TestLastWaypoint(PointCollection points)
        {
            // Same reversal test on points Count-3, Count-2 and Count-1: (0,10), (0,24), (0,0)
            // returns true.
            if (points[points.Count - 3].X == points[points.Count - 2].X && points[points.Count - 2].X == points[points.Count - 1].X)
            {
                if ((points[points.Count - 3].Y < points[points.Count - 2].Y && points[points.Count - 2].Y > points[points.Count - 1].Y) || (points[points.Count - 3].Y > points[points.Count - 2].Y && points[points.Count - 2].Y < points[points.Count - 1].Y))
                {
                    return true;
                }
            }
            if (points[points.Count - 3].Y == points[points.Count - 2].Y && points[points.Count - 2].Y == points[points.Count - 1].Y)
            {
                if ((points[points.Count - 3].X < points[points.Count - 2].X && points[points.Count - 2].X > points[points.Count - 1].X) || (points[points.Count - 3].X > points[points.Count - 2].X && points[points.Count - 2].X < points[points.Count - 1].X))
                {
                    return true;
                }
            }
            return false;
        }
    }

}
