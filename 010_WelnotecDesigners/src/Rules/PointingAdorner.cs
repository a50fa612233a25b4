/*
 * Draws a curved line from a header element to a target element, as a Grid overlay that does not
 * take mouse input. Position works out both end points relative to the given panel. It rebuilds
 * the arc geometry only when either point has moved, and then arranges the grid to cover the area
 * from the origin to the farther point.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using NorbeTix.UI;
using NorbeTix.UI.Adorners;

namespace Welnotec.Designers.Rules
{
	public sealed class PointingAdorner : Grid, ISelfPositioningAdorner
	{
		public PointingAdorner(UIElement headerArea)
		{
			if (headerArea == null)
				throw new ArgumentNullException("headerArea");
			this.headerArea = headerArea;

			this.HorizontalAlignment = HorizontalAlignment.Stretch;
			this.VerticalAlignment = VerticalAlignment.Stretch;
			this.IsHitTestVisible = false;

			path1 = new Path
			{
				HorizontalAlignment = HorizontalAlignment.Left,
				VerticalAlignment = VerticalAlignment.Top,
				Stroke = new SolidColorBrush(Colors.Green),
				StrokeThickness = 1
			};
			this.path2 = new Path
			{
				HorizontalAlignment = HorizontalAlignment.Stretch,
				VerticalAlignment = VerticalAlignment.Stretch,
				Stroke = new SolidColorBrush(Color.FromArgb(255, 169, 197, 218)),
				StrokeThickness = 2,
				IsHitTestVisible = false
			};
			this.Children.Add(path2);

			path3 = new Path
			{
				HorizontalAlignment = HorizontalAlignment.Stretch,
				VerticalAlignment = VerticalAlignment.Stretch,
				Stroke = new SolidColorBrush(Colors.Blue),
				StrokeThickness = 2
			};
		}

		public bool Position(UIElement panel, UIElement target)
		{
			var t = new GlobalRectangle(target);
			var tPos = t.GetRect(panel);
			var ha = new GlobalRectangle(this.headerArea);
			var haPos = ha.GetRect(panel);

			// The start point is the header's right edge, 25 px below its top.
			var psHeader = new Point(haPos.Right, haPos.Top + 25); // 25px tolerance on the header.

			// If the locations have changed, update the positions.
			if (lastTargetPoint.X != tPos.Right || lastTargetPoint.Y != tPos.Top
				|| lastHeaderPoint.X != psHeader.X || lastHeaderPoint.Y != psHeader.Y)
			{
				PathGeometry geometry = null;
				PathFigure figure = null;

				// The arc's radii are 1.5 times the horizontal and vertical distance between the
				// points. For example, from (100,35) to (300,135) the size is (300,150), which
				// gives a shallow counterclockwise curve.
				var x = 1.5;
				var sweep = SweepDirection.Counterclockwise;
				var a = psHeader;
				var b = new Point(tPos.Right, tPos.Top);
				geometry = new PathGeometry();
				figure = new PathFigure();
				figure.StartPoint = psHeader;
				figure.Segments.Add(new ArcSegment()
				{
					Point = new Point(tPos.Right, tPos.Top),
					IsLargeArc = false,
					SweepDirection = sweep,
					Size = new Size(Math.Abs(a.X - b.X) * x, Math.Abs(a.Y - b.Y) * x)
				});
				geometry.Figures.Add(figure);
				path2.Data = geometry;

				this.lastTargetPoint = new Point(tPos.Right, tPos.Top);
				this.lastHeaderPoint = psHeader;
			}

			// The grid is sized to reach the farther of the two points. For example, a target at
			// (300,135) and a header point at (100,35) give a 300 by 135 rect.
			this.Arrange(new Rect(0, 0, Math.Max(tPos.Right, psHeader.X), Math.Max(tPos.Top, psHeader.Y)));

			return true;
		}

		private UIElement headerArea;
		/// <summary>
		/// Both cached points start at (0,0), so a first call with both points at the origin builds
		/// no geometry.
		/// </summary>
		private Point lastHeaderPoint = new Point();
		private Point lastTargetPoint = new Point();
		private Path path1;
		private Path path2;
		private Path path3;
	}
}
