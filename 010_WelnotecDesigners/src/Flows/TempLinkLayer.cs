/*
 * Shows connection-point targets and a temporary arrow while a link between flow components is
 * being drawn. Initialize clears the layer and adds one ContentControl target for each port that
 * allows the given direction, placed at the port's position on its component and tagged with the
 * component and port id. ShowTempLink draws the arrow, highlights the target nearest the end point
 * for Inbound or the start point otherwise, and scrolls an available ScrollViewer to keep the end
 * in view. GetHighlightedPort then reports the tagged component and port; Clear removes every
 * child, including the arrow.
 */
namespace Welnotec.Designers.Flows {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using NorbeTix.UI;
    using NorbeTix.UI.Adorners;
    using NorbeTix.UI.Controls;
    using NorbeTix.UI.Providers;
    using NorbeTix.UI.Themes;
    using DecisionsFramework.Utilities;

    public sealed class TempLinkLayer : AdornerLayer {

        /// <summary>
        /// Holds the target currently in the Hover state; it is null when no target lies within
        /// range.
        /// </summary>
        private ContentControl currentThumb = null;
        /// <summary>
        /// Created on the first ShowTempLink after a Clear and left out of the nearest-target
        /// search.
        /// </summary>
        private Arrow arrow;
        private TempLinkLayerDirection direction;
        private string path;

        //---

        public TempLinkLayer() {

        }

        //---

        internal void Initialize(string path, IEnumerable<FlowComponent> components, TempLinkLayerDirection direction) {
            // A null component list returns early and leaves the previous direction, path and
            // targets in place.
            if (components == null) return;

            this.direction = direction;
            this.path = path;
            this.currentThumb = null;

            // Clear also drops the arrow, so the next ShowTempLink builds a new one labelled with
            // the new path.
            Clear();

            //---

            foreach (var component in components) {
                var ports = component.ConnectionPoints;
                if (ports == null || ports.Count == 0) continue;

                foreach (var port in ports) {
                    if (direction == TempLinkLayerDirection.Inbound && !port.AllowInbound) continue;
                    if (direction == TempLinkLayerDirection.Outbound && !port.AllowOutbound) continue;

                    var view = GetConnectionPointView(component, port);

                    // Max keeps the index at 0 on an empty layer; otherwise each target goes in
                    // before the current last child, so with three children it lands at index 2.
                    this.Children.Insert(Math.Max(0, this.Children.Count - 1), view);
                }
            }
        }

        //---

        protected override void ArrangeChild(UIElement child, Size size) {

            // The arrow spans the whole layer because its points are already in layer coordinates;
            // a collapsed arrow is not arranged at all.
            if (child == arrow) {
                if (child.Visibility == Visibility.Visible)
                    child.Arrange(new Rect(0, 0, size.Width, size.Height));

            } else {
                base.ArrangeChild(child, size);
            }
        }

        public void ShowTempLink(GlobalPoint start, GlobalPoint end) {
            if (arrow == null) {
                Children.Add(arrow = new Arrow() {
                    Label = this.path,
                    Visibility = Visibility.Collapsed
                });

                // The arrow starts collapsed and becomes visible just below, once its points are
                // set.
                ThemeManager.SetStyleKey(arrow, "Arrow_FlowComponentLink");
            }

            //---

            arrow.Visibility = Visibility.Visible;
            // Both points are converted into this layer's coordinates before being set.
            arrow.SetPoint(0, start.GetPoint(this));
            arrow.SetPoint(1, end.GetPoint(this));

            if (this.direction == TempLinkLayerDirection.Inbound) HighlightAtPoint(end);
            else HighlightAtPoint(start);

            //---

            var scrollViewer = this.GetProvidedStuff<ScrollViewer>();
            // A margin of 10 keeps the end point inside the viewport: with VerticalOffset 100 and
            // ViewportHeight 400, Y 495 scrolls to 105, and Y 105 scrolls to 95.
            if (scrollViewer != null && arrow.ArrowHead != null) {
                var point = end.GetPoint(this);

                if (point.Y + 10 > scrollViewer.VerticalOffset + scrollViewer.ViewportHeight) {
                    scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset + (point.Y + 10 - scrollViewer.VerticalOffset - scrollViewer.ViewportHeight));
                }

                else if (point.Y - 10 < scrollViewer.VerticalOffset) {
                    scrollViewer.ScrollToVerticalOffset(point.Y - 10);
                }

                //---

                if (point.X + 10 > scrollViewer.HorizontalOffset + scrollViewer.ViewportWidth) {
                    scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset + (point.X + 10 - scrollViewer.HorizontalOffset - scrollViewer.ViewportWidth));
                }

                else if (point.X - 10 < scrollViewer.HorizontalOffset) {
                    scrollViewer.ScrollToHorizontalOffset(point.X - 10);
                }
            }

            //---

            this.InvalidateMeasure();
        }

        //--

        private UIElement GetConnectionPointView(FlowComponent component, FlowComponentPort port) {
            var cc = new ContentControl();

            // The look comes from the shared style in TempResources.
            cc.Style = TempResources.TempLinkLayerTargetStyle;
            cc.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            cc.VerticalAlignment = System.Windows.VerticalAlignment.Center;

            // The attached component and port position let the base ArrangeChild place the target
            // on the component.
            AdornerLayer.SetAttachedTo(cc, component);
            AdornerLayer.SetPositionX(cc, port.PositionX);
            AdornerLayer.SetPositionY(cc, port.PositionY);
            // The component and port id travel in Tag and are read back by GetHighlightedPort.
            cc.Tag = new Storage<FlowComponent, int>(component, port.Id);

            return cc;
        }

        internal void Clear() {
            // The children are copied first because RemoveAdorner changes the collection being
            // walked.
            var children = new List<UIElement>(this.Children.Cast<UIElement>());
            foreach (var child in children) {
                RemoveAdorner(child);
            }

            this.currentThumb = null;
            this.arrow = null;
        }

        internal UIElement HighlightAtPoint(GlobalPoint point) {
            ContentControl newThumb = null;

            //--
            var localPoint = point.GetPoint(this);

            // Targets are grouped by the distance from their centre to the point and the nearest
            // group is taken; on a tie the first target in that group is used.
            var closestThumbs = this.Children
                .Where(ui => ui != arrow && ui is ContentControl)
                .Cast<ContentControl>()
                .ToLookup(cc => cc.CenterOf(this).DistanceToPoint(localPoint))
                .OrderBy(group => group.Key)
                .FirstOrDefault();

            // Only a target closer than 30 counts: a nearest distance of 25 highlights it, while
            // 35 leaves nothing highlighted.
            if (closestThumbs != null && closestThumbs.Key < 30)
                newThumb = closestThumbs.FirstOrDefault();

            //--

            if (newThumb != currentThumb) {
                // States change only when the highlighted target changes, with the old one
                // returned to Normal before the new one goes to Hover.
                if (currentThumb != null) VisualStateManager.GoToState(currentThumb, "Normal", true);
                currentThumb = newThumb;
                if (currentThumb != null) VisualStateManager.GoToState(currentThumb, "Hover", true);
            }

            //---
            return currentThumb;
        }

        internal Storage<FlowComponent, int> GetHighlightedPort() {
            // Returns null when nothing is highlighted or when the Tag holds something else.
            if (currentThumb != null) return currentThumb.Tag as Storage<FlowComponent, int>;
            return null;
        }

    }
}
