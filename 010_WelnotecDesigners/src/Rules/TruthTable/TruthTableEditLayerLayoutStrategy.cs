/*
 * Places a truth-table edit layer next to a target rectangle and keeps it on screen.
 * ArrangeContent first puts the content's desired size centred below an anchor point taken from
 * the target. It then shifts or widens the rectangle to fit between the host's left and right
 * edges. If it overflows the bottom, it flips above the target or clips to whichever side has more
 * room. It tells a TruthTableLayerContent which arrow to show, then sizes and arranges the
 * content.
 */
using System.Linq;
using NorbeTix.UI;
using System.Windows;
using NorbeTix.UI.Controls.Layers;
using System.Windows.Controls;

namespace Welnotec.Designers.Rules.TruthTable
{
    public sealed class TruthTableEditLayerLayoutStrategy : ISilverLayerLayoutStrategy
    {

        /// <summary>
        /// Rectangle the layer is attached to; both anchor points used in ArrangeContent are
        /// derived from it.
        /// </summary>
        private GlobalRectangle target;

        public TruthTableEditLayerLayoutStrategy(GlobalRectangle target)
        {
            this.target = target;
        }

        public Rect ArrangeContent(FrameworkElement content, Size finalSize)
        {
            
            // Anchor for the default placement; its point is the top edge of the rectangle that
            // ComputeFinalArea builds with VerticalAlignment.Top.
            var res = new GlobalRelativePoint(target, double.NaN, double.NaN, double.NaN, 0);
            var relPoint = res.GetPoint(null);
            var width = content.DesiredSize.Width;
            var height = content.DesiredSize.Height;
            // Visible bounds are the host content's actual size, with the origin at 0,0.
            var screenRect = new Rect(0, 0, Application.Current.Host.Content.ActualWidth,
                Application.Current.Host.Content.ActualHeight);

            Rect finalRect;

            finalRect = ComputeFinalArea(relPoint, width, height,
                HorizontalAlignment.Center, VerticalAlignment.Top);

            // Set when the rectangle was pushed against the left edge; a later right-edge overflow
            // then stretches it to full screen width instead of shifting it back left.
            bool startFromBottom = false;

            // screen left bound collision
            if (screenRect.Left > finalRect.Left)
            {
                finalRect.X = screenRect.Left;
                startFromBottom = true;
            }

            // screen right bound collision
            if (screenRect.Right < finalRect.Right)
            {
                if (startFromBottom)
                    finalRect.Width = screenRect.Width;
                else
                {
                    // Right-aligns against the screen edge. Example: screen width 800 and rect X
                    // 700, width 200 gives X 600.
                    finalRect.X = screenRect.Right - finalRect.Width;
                    // left collision from right alignment
                    if (screenRect.Left > finalRect.Left)
                    {
                        // Content wider than the screen still overflows after right alignment, so
                        // it is pinned at the left and clipped to the screen width.
                        finalRect.X = screenRect.Left;
                        finalRect.Width = screenRect.Width;
                    }
                }
            }

            bool topArrow = true;
            // screen bottom bound collision
            if (finalRect.Bottom > screenRect.Bottom)
            {
                // Second anchor for the flipped placement, where the layer ends at this point
                // instead of starting at it.
                var bottomPoint = new GlobalRelativePoint(target, double.NaN, 0, double.NaN, double.NaN);
                var bottomPointAbs = bottomPoint.GetPoint(null);
                var bottomRect = ComputeFinalArea(bottomPointAbs, width, height,
                    HorizontalAlignment.Center, VerticalAlignment.Bottom);

                // The flipped rectangle keeps the horizontal position and width already fixed
                // against the left and right edges.
                bottomRect.X = finalRect.Left;
                bottomRect.Width = finalRect.Width;

                // check if we don't hit top edge
                if (bottomRect.Top < screenRect.Top)
                {
                    // Both placements are clipped here. Example: screen height 600, default Top
                    // 400 and height 500 give bottomSpace 200. If the flipped anchor is at 350,
                    // topSpace is 350, so the layer goes above with Y 0 and height 350.
                    var topSpace = bottomRect.Bottom - screenRect.Top;
                    var bottomSpace = screenRect.Bottom - finalRect.Top;

                    // we would be better off placing at the bottom
                    if (topSpace > bottomSpace)
                    {
                        topArrow = false;
                        finalRect = bottomRect;
                        finalRect.Height = (bottomRect.Bottom - screenRect.Top);
                        finalRect.Y = screenRect.Top;
                    }
                    else
                        finalRect.Height = bottomSpace;

                }
                else
                {
                    topArrow = false;
                    finalRect = bottomRect;
                }
            }

            // The arrow points from the layer towards the target: top when the layer sits below
            // the anchor, bottom when it is flipped above.
            if (content is TruthTableLayerContent)
            {
                var c = ((TruthTableLayerContent)content);
                c.ShowBottomArrow = !topArrow;
                c.ShowTopArrow = topArrow;
            }

            // Explicit Width and Height make the content take the clipped size rather than its
            // desired size.
            content.Width = finalRect.Width;
            content.Height = finalRect.Height;
            content.Arrange(finalRect);
            return finalRect;
        }

        /// <summary>
        /// Builds a width by height rectangle aligned to target. Example: target 100,50, width 40,
        /// height 20, Center and Top give 80,50,40,20. A NaN or infinite coordinate falls back to 0
        /// on that axis.
        /// </summary>
        private static Rect ComputeFinalArea(Point target, double width, double height,
            HorizontalAlignment hAlign, VerticalAlignment vAlign)
        {
            double x, y;
            if (double.IsNaN(target.X) || double.IsInfinity(target.X))
                x = 0.0;
            else if (hAlign == HorizontalAlignment.Left)
                x = target.X;
            else if (hAlign == HorizontalAlignment.Right)
                x = target.X - width;
            else
                x = target.X - (width / 2.0);

            if (double.IsNaN(target.Y) || double.IsInfinity(target.Y))
                y = 0.0;
            else if (vAlign == VerticalAlignment.Top)
                y = target.Y;
            else if (vAlign == VerticalAlignment.Bottom)
                y = target.Y - height;
            else
                y = target.Y - (height / 2.0);

            return new Rect(x, y, width, height);
        }




    }
}
