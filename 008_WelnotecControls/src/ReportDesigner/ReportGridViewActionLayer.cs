/*
 * Modal overlay layer that opens beside a data grid and hosts a page whose arrow points at a
 * chosen element. The constructor measures where the grid sits against the root visual and the
 * application content rectangle. From that it caps the host's size, places the arrow level with
 * the element's middle, and attaches the layer to the grid. SetTarget can later re-attach it to
 * another element. ArrangeOverride arranges the content a second time when the content is taller
 * than the content rectangle.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Core;
using NorbeTix.UI.Themes;

namespace Welnotec.Controls.ReportDesigner
{
    public class ReportGridViewActionLayer : SilverLayer
    {
        /// <summary>
        /// Horizontal offset from the grid. It is also subtracted from the available width, so the
        /// host still fits inside the root.
        /// </summary>
        private const double LayerOffsetX = 100;
        private const double LayerOffsetY = 0;

        private ReportGridViewPageHost pageHost;

        public ReportGridViewActionLayer(DataGrid grid, FrameworkElement stickTo)
        {
            LayerGroupId = "Window";
            OverlayStyle = ThemeManager.Instance.GetStyle("SilverWindowOverlay");
            ShowOverlay = true;
            AutoClose = false;

            // contTop ends at zero or below. With a grid top at Y=150 and a content top at 50, it
            // is -100. Used as the top offset relative to the grid, 150 - 100 lines the layer up
            // with the content area's top.
            var contTop = 0D;
            var gridTopLeft = grid.TransformToVisual(Application.Current.RootVisual).Transform(new Point(0, 0));
            // Requires the application to implement ISilverApplication; any other application
            // throws on this cast.
            var croot = ((ISilverApplication) Application.Current).GetApplicationContentRect();
            if (croot != Rect.Empty)
            {
                contTop -= Math.Abs(gridTopLeft.Y - croot.Top);
            }

            var rele = (Panel) Application.Current.RootVisual;
            var rootWidth = rele.ActualWidth;
            var rootHeight = rele.ActualHeight;

            // For a root 1200 wide and a grid whose left edge is at 200: 1200 - 200 - 100 - 8 =
            // 892 maximum width.
            var availableWidth = rootWidth - gridTopLeft.X - LayerOffsetX - 8d;

            // Without a content rectangle, contTop is 0, so the height is the grid's own height.
            // With a rectangle, its height replaces that value.
            var availableHeight = grid.ActualHeight - contTop;
            if (croot != Rect.Empty)
                availableHeight = croot.Height;

            // The arrow goes to the middle of the element, in grid coordinates, shifted by
            // -contTop into layer coordinates. With the element at Y=40, 20 high, and contTop
            // -100: 40 + 10 + 100 = 150.
            var arrowPosition = stickTo.TransformToVisual(grid).Transform(new Point(0, 0));
            arrowPosition.Y += stickTo.ActualHeight/2;
            arrowPosition.Y -= contTop;

            Content = (pageHost = new ReportGridViewPageHost
                                      {
                                          StickTo = arrowPosition,
                                          Layer = this,
                                          MaxWidth = availableWidth,
                                          MaxHeight = availableHeight
                                      });

            Content.VerticalAlignment = VerticalAlignment.Top;
            Content.HorizontalAlignment = HorizontalAlignment.Left;

            LayoutStrategy = new AttachedLayoutStrategy(new GlobalRectangle(grid), LayerOffsetX, contTop, Double.NaN,
                                                        Double.NaN, false, false);
        }


        public void SetTarget(FrameworkElement target, double offsetLeft, double offsetTop, double offsetRight,
                              double offsetBottom, bool makeSameWidth, bool makeSameHeight,
                              HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment)
        {
            // Replaces the attachment made in the constructor, then overrides the content's
            // alignment, which the constructor had set to top-left.
            SetLayout(target, offsetLeft, offsetTop, offsetRight, offsetBottom, makeSameWidth, makeSameHeight);
            Content.HorizontalAlignment = horizontalAlignment;
            Content.VerticalAlignment = verticalAlignment;
        }

        private void SetLayout(FrameworkElement target, double offsetLeft, double offsetTop, double offsetRight,
                               double offsetBottom, bool makeSameWidth, bool makeSameHeight)
        {
            LayoutStrategy = new AttachedLayoutStrategy(new GlobalRectangle(target), offsetLeft, offsetTop, offsetRight,
                                                        offsetBottom, makeSameWidth, makeSameHeight);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var size = base.ArrangeOverride(finalSize);

            var croot = ((ISilverApplication)Application.Current).GetApplicationContentRect();
            if (croot != Rect.Empty)
            {
                // Only tall content triggers the extra ArrangeContent pass with the final size. In
                // every other case the base arrangement stands.
                if (Content.DesiredSize.Height > croot.Height)
                    LayoutStrategy.ArrangeContent(Content, finalSize);
            }
            return size;
        }

    }
}
