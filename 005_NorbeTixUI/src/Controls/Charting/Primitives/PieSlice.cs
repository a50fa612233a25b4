using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace NorbeTix.UI.Controls.Charting.Primitives
{
	/// <summary>
	/// The wedge shape of a pie sector: from the center to the first corner, along the circle to
	/// the second corner (clockwise), and back.
	/// </summary>
	public class PieSlice : Shape
	{
		private Geometry geometry = Geometry.Empty;

		protected override Geometry DefiningGeometry
		{
			get { return this.geometry; }
		}

		/// <summary>
		/// Draws the wedge; isLargeArc when it covers more than half the circle.
		/// </summary>
		public void Render(Point center, Point firstCorner, Point secondCorner, bool isLargeArc)
		{
			double radius = (firstCorner - center).Length;
			PathFigure figure = new PathFigure { StartPoint = center, IsClosed = true, IsFilled = true };
			figure.Segments.Add(new LineSegment(firstCorner, true));
			figure.Segments.Add(new ArcSegment(secondCorner, new Size(radius, radius), 0, isLargeArc, SweepDirection.Clockwise, true));
			PathGeometry path = new PathGeometry();
			path.Figures.Add(figure);
			this.geometry = path;
			this.InvalidateVisual();
			this.InvalidateMeasure();
		}
	}
}
