using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace NorbeTix.UI
{
	/// <summary>
	/// A point given in the coordinates of a source element, readable in the coordinates of any
	/// other element of the same visual tree. A null element stands for the root visual.
	/// </summary>
	public class GlobalPoint
	{
		public GlobalPoint(UIElement sourceElement, Point sourcePoint)
		{
			this.SourceElement = sourceElement;
			this.SourcePoint = sourcePoint;
		}

		/// <summary>
		/// The mouse position of the event, taken on the root visual.
		/// </summary>
		public GlobalPoint(MouseEventArgs e)
			: this(GlobalPoint.Root, e.GetPosition(GlobalPoint.Root))
		{
		}

		public static implicit operator GlobalPoint(MouseEventArgs e)
		{
			return e == null ? null : new GlobalPoint(e);
		}

		public UIElement SourceElement { get; protected set; }

		public Point SourcePoint { get; set; }

		/// <summary>
		/// X on the root visual.
		/// </summary>
		public double X { get { return this.GetPoint(null).X; } }

		/// <summary>
		/// Y on the root visual.
		/// </summary>
		public double Y { get { return this.GetPoint(null).Y; } }

		internal static UIElement Root
		{
			get
			{
				Application app = Application.Current;
				if (app == null)
					return null;
				UIElement root = app.RootVisual;
				return root ?? app.MainWindow;
			}
		}

		/// <summary>
		/// Maps a point from one element's coordinates to another's; null is the root visual.
		/// Elements in different visual trees (a popup's) are mapped through the screen; elements
		/// not shown leave the point unchanged.
		/// </summary>
		internal static Point Transform(UIElement from, UIElement to, Point point)
		{
			from = from ?? Root;
			to = to ?? Root;
			if (from == null || to == null || from == to)
				return point;
			try
			{
				return from.TransformToVisual(to).Transform(point);
			}
			catch (InvalidOperationException)
			{
				try
				{
					return to.PointFromScreen(from.PointToScreen(point));
				}
				catch (InvalidOperationException)
				{
					return point;
				}
			}
		}

		/// <summary>
		/// Moves the point by dx, dy in its source element's coordinates.
		/// </summary>
		public void Offset(double dx, double dy)
		{
			Point p = this.SourcePoint;
			p.Offset(dx, dy);
			this.SourcePoint = p;
		}

		/// <summary>
		/// The point in the coordinates of target (null for the root visual).
		/// </summary>
		public virtual Point GetPoint(UIElement target)
		{
			return Transform(this.SourceElement, target, this.SourcePoint);
		}

		/// <summary>
		/// The same location, held in the coordinates of element.
		/// </summary>
		public GlobalPoint GetPointOnElement(UIElement element)
		{
			return new GlobalPoint(element, this.GetPoint(element));
		}

		/// <summary>
		/// The same location, held in the coordinates of the root visual.
		/// </summary>
		public GlobalPoint GetRootVisualPoint()
		{
			UIElement root = Root;
			return new GlobalPoint(root, this.GetPoint(root));
		}

		/// <summary>
		/// Moves this point by distance toward other, stopping on other when it is closer.
		/// </summary>
		public GlobalPoint MoveToward(GlobalPoint other, double distance)
		{
			Point from = this.GetPoint(this.SourceElement);
			Point to = other.GetPoint(this.SourceElement);
			double dx = to.X - from.X, dy = to.Y - from.Y;
			double length = Math.Sqrt(dx * dx + dy * dy);
			if (length <= distance || length == 0)
				return new GlobalPoint(this.SourceElement, to);
			return new GlobalPoint(this.SourceElement, new Point(from.X + dx * distance / length, from.Y + dy * distance / length));
		}

		/// <summary>
		/// Two global points are equal when they fall on the same root visual location.
		/// </summary>
		public override bool Equals(object obj)
		{
			GlobalPoint other = obj as GlobalPoint;
			if (other == null)
				return false;
			return this.GetPoint(null) == other.GetPoint(null);
		}

		public override int GetHashCode()
		{
			return this.GetPoint(null).GetHashCode();
		}

		public override string ToString()
		{
			return this.GetPoint(null).ToString();
		}
	}
}
