using System;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI;
using NorbeTix.UI.Controls.Layers;

namespace Welnotec.Designers.Rules
{
	/// <summary>
	/// Places a rule edit layer next to its target inside the visible host area. By default the
	/// content is centred horizontally on the target with its top at the first anchor point. It is
	/// then moved or narrowed to fit the width. If it runs past the bottom, it is placed above the
	/// target instead, or clipped to whichever side has more room. The arrow flags of
	/// RuleBuilderLayerContent show which side was chosen.
	/// </summary>
	public sealed class RuleBuilderEditLayerLayoutStrategy : ISilverLayerLayoutStrategy
	{
		public RuleBuilderEditLayerLayoutStrategy(GlobalRectangle target)
        {
            this.target = target;
        }

        public Rect ArrangeContent(FrameworkElement content, Size finalSize)
        {
            GlobalRelativePoint l = new GlobalRelativePoint(this.target, Double.NaN, Double.NaN, Double.NaN, 0);
            Point p = l.GetPoint(null);

            double width = content.DesiredSize.Width;
            double height = content.DesiredSize.Height;

            // The visible area is the whole host content, starting at (0,0).
            Rect visibleArea = new Rect(0, 0, Application.Current.Host.Content.ActualWidth, Application.Current.Host.Content.ActualHeight);

            // Basic location.
            var finalArea = ComputeFinalArea(p, width, height, HorizontalAlignment.Center, VerticalAlignment.Top);

            // Fit horz.
            bool areaAdjusted = false;
            // For example, with a visible width of 800, a content width of 300 and an anchor at X
            // 750, the area starts at 600. Its right edge at 900 overflows, so it is moved left to
            // start at 500.
            if (visibleArea.Left > finalArea.Left)
            {
                finalArea.X = visibleArea.Left;
                areaAdjusted = true;
            }
            if (visibleArea.Right < finalArea.Right)
            {
                // If the area was already moved right to the left edge, it can only be narrowed.
                // Otherwise it is moved left, and if it then goes past the left edge it is pinned
                // there at the full visible width.
                if (areaAdjusted)
                    finalArea.Width = visibleArea.Width;
                else
                {
                    finalArea.X = visibleArea.Right - finalArea.Width;
                    if (visibleArea.Left > finalArea.Left)
                    {
                        finalArea.X = visibleArea.Left;
                        finalArea.Width = visibleArea.Width;
                    }
                }
            }

            // Fit below?
            bool mayGoBelow = true;
            if (finalArea.Bottom > visibleArea.Bottom)
            {
                // Recompute.
                GlobalRelativePoint l2 = new GlobalRelativePoint(this.target, Double.NaN, 0, Double.NaN, Double.NaN);
                Point p2 = l2.GetPoint(null);

                // The second placement puts the content's bottom at the other anchor point. It
                // keeps the horizontal fit already worked out.
                var newArea = ComputeFinalArea(p2, width, height, HorizontalAlignment.Center, VerticalAlignment.Bottom);
                newArea.X = finalArea.Left;
                newArea.Width = finalArea.Width;

                if (newArea.Top < visibleArea.Top)
                {
                    // For example, with a visible height of 600, a content height of 400, a below
                    // anchor at Y 300 and an above anchor at Y 250, roomAbove is 250 and roomBelow
                    // is 300. The content stays below, clipped to a height of 300.
                    var roomAbove = newArea.Bottom - visibleArea.Top;
                    var roomBelow = visibleArea.Bottom - finalArea.Top;
                    if (roomAbove > roomBelow)
                    {
                        mayGoBelow = false;
                        finalArea = newArea;
                        finalArea.Height = newArea.Bottom - visibleArea.Top;
                        finalArea.Y = visibleArea.Top;
                    }
                    else
                    {
                        finalArea.Height = roomBelow;
                    }
                }
                else
                {
                    mayGoBelow = false;
                    finalArea = newArea;
                }
            }

            // Indicators.
            if (content is RuleBuilderLayerContent)
            {
                var layerContent = (RuleBuilderLayerContent)content;
                layerContent.ShowBottomArrow = !mayGoBelow;
                layerContent.ShowTopArrow = mayGoBelow;
            }

            // The size is set on the content before Arrange, so a clipped area also limits how the
            // content lays itself out.
            content.Width = finalArea.Width;
            content.Height = finalArea.Height;
            content.Arrange(finalArea);
            return finalArea;
        }

		/// <summary>
		/// Computes the rect whose given alignment edge sits on the target point. Any alignment
		/// other than Left, Right, Top or Bottom, such as Stretch, is treated as centre. For
		/// example, Center with target X 400 and width 200 gives x 300. A NaN or infinite
		/// coordinate becomes 0.
		/// </summary>
		private static Rect ComputeFinalArea(Point target, double width, double height, HorizontalAlignment hAlign, VerticalAlignment vAlign)
		{
			double x;
			if (Double.IsNaN(target.X) || Double.IsInfinity(target.X))
			{
				x = 0;
			}
			else
			{
				if (hAlign == HorizontalAlignment.Left)
					x = target.X;
				else if (hAlign == HorizontalAlignment.Right)
					x = target.X - width;
				else
					x = target.X - width / 2;
			}

			double y;
			if (Double.IsNaN(target.Y) || Double.IsInfinity(target.Y))
			{
				y = 0;
			}
			else
			{
				if (vAlign == VerticalAlignment.Top)
					y = target.Y;
				else if (vAlign == VerticalAlignment.Bottom)
					y = target.Y - height;
				else
					y = target.Y - height / 2;
			}

			return new Rect(x, y, width, height);
		}

        private GlobalRectangle target;
	}
}
