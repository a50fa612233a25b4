/*
 * Shows a rule builder selection view as a layer without an overlay, pinned beside a target
 * element. The layer only sets the content's alignment and hands the target to a layout strategy.
 * The strategy's ArrangeContent places the content in root-visual coordinates, keeps it inside the
 * visible area, may shrink its height, and afterwards asks a RuleBuilderSelectionView to update
 * its transform. UpdateStickToTarget replaces the strategy when the target changes.
 */
namespace Welnotec.Designers.Rules
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using NorbeTix.UI.Controls.Layers;
    using NorbeTix.UI;

    public class RuleBuilderSelectionLayer : SilverLayer
    {
        public RuleBuilderSelectionLayer(FrameworkElement content, UIElement stickTo)
        {
            this.ShowOverlay = false;
            this.Content = content;

            // ArrangeContent reads these alignments: centered vertically on the target point and
            // starting at the target point horizontally.
            this.Content.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            this.Content.HorizontalAlignment = HorizontalAlignment.Left;

            this.UpdateStickToTarget(stickTo);
        }

        internal void UpdateStickToTarget(UIElement stickTo)
        {
            this.LayoutStrategy = new RuleBuilderSelectionLayoutStrategy(stickTo);
        }
    }

    public sealed class RuleBuilderSelectionLayoutStrategy : ISilverLayerLayoutStrategy
    {
        /// <summary>
        /// Captured once when the strategy is built; every arrange recomputes positions from it.
        /// </summary>
        private GlobalRectangle target;

        public RuleBuilderSelectionLayoutStrategy(UIElement stickTo)
        {
            this.target = new GlobalRectangle(stickTo);
        }

        public Rect ArrangeContent(FrameworkElement content, Size finalSize)
        {
            GlobalRelativePoint stickPoint = new GlobalRelativePoint(target, double.NaN, double.NaN, 0, double.NaN);
            Rect targetRect = target.GetRect(Application.Current.RootVisual);
            Point targetPoint = stickPoint.GetPoint(Application.Current.RootVisual);

            double x, y, width, height;
            HorizontalAlignment horizontalAlignment = content.HorizontalAlignment;
            VerticalAlignment verticalAlignment = content.VerticalAlignment;
            width = content.DesiredSize.Width;
            height = content.DesiredSize.Height;
            Rect arrangeRect;

            // With an empty target rectangle the content is centered on the whole root visual;
            // content taller than the root is pinned to the top and cut to the root's height, e.g.
            // a root 800 high and content 1000 high give y -100, then y 0 and height 800.
            if (targetRect.IsEmpty == true)
            {
                targetRect = new Rect(0, 0, Application.Current.RootVisual.RenderSize.Width, Application.Current.RootVisual.RenderSize.Height);
                arrangeRect = new Rect((targetRect.Width - width) / 2, (targetRect.Height - height) / 2, width, height);
                if (arrangeRect.Top < 0)
                {
                    arrangeRect.Y = 0;
                    arrangeRect.Height = targetRect.Height;
                }
            }
            else
            {
                // A coordinate that is NaN or infinite falls back to 0 for that axis.
                if (double.IsNaN(targetPoint.X) || double.IsInfinity(targetPoint.X))
                {
                    x = 0;
                }
                else
                {
                    // Example with target X 200 and width 120: Left gives 200, Right gives 80, and
                    // any other alignment gives 140.
                    if (horizontalAlignment == HorizontalAlignment.Left)
                        x = targetPoint.X;
                    else if (horizontalAlignment == HorizontalAlignment.Right)
                        x = targetPoint.X - width;
                    else
                        x = targetPoint.X - width / 2;
                }

                if (double.IsNaN(targetPoint.Y) || double.IsInfinity(targetPoint.Y))
                {
                    y = 0;
                }
                else
                {
                    if (verticalAlignment == VerticalAlignment.Top)
                        y = targetPoint.Y;
                    else if (verticalAlignment == VerticalAlignment.Bottom)
                        y = targetPoint.Y - height;
                    else
                        y = targetPoint.Y - height / 2;
                }
                arrangeRect = new Rect(x, y, width, height);

                // The content may start at most 300 to the right of the target's left edge, and
                // its top is kept at least 40 from the top.
                if (arrangeRect.Left > targetRect.Left + 300)
                    arrangeRect.X = targetRect.Left + 300;
                if (arrangeRect.Top < 40)
                    arrangeRect.Y = 40;
                // Content that runs below finalSize height minus 10 is moved up, e.g. finalSize
                // height 600, y 500 and height 200 give bottom 700, so y becomes 390.
                if (arrangeRect.Bottom > finalSize.Height - 10)
                    arrangeRect.Y -= arrangeRect.Bottom - (finalSize.Height - 10);
                // If moving up pushed the top above 40, the top is reset to 40 and the height
                // shrinks to fit, e.g. height 700 in a 600 area gives y 40 and height 550.
                if (arrangeRect.Top < 40)
                {
                    arrangeRect.Y = 40;
                    arrangeRect.Height = finalSize.Height - 40 - 10;
                }
            }

            // The content's Height is set to the arranged height so that a shrunk rectangle also
            // limits the content's own measure.
            if (content.Height != arrangeRect.Height)
                content.Height = arrangeRect.Height;

            content.Arrange(arrangeRect);

            // The transform is updated only after Arrange, once the content has its final
            // rectangle.
            if (content is RuleBuilderSelectionView)
                ((RuleBuilderSelectionView)content).UpdateTranform();

            return arrangeRect;
        }
    }
}
