using System;
using System.Windows;

namespace NorbeTix.UI
{
	/// <summary>
	/// A rectangle given in the coordinates of a source element (by default the element's own
	/// bounds), readable in the coordinates of any other element. A null element is the root visual.
	/// </summary>
	public class GlobalRectangle
	{
		private readonly Rect? rect;

		public GlobalRectangle(UIElement sourceElement)
		{
			this.SourceElement = sourceElement;
		}

		public GlobalRectangle(UIElement sourceElement, Rect rect)
		{
			this.SourceElement = sourceElement;
			this.rect = rect;
		}

		/// <summary>
		/// The rectangle at location with size, in the source element's coordinates.
		/// </summary>
		public GlobalRectangle(UIElement sourceElement, Point location, Size size)
			: this(sourceElement, new Rect(location, size))
		{
		}

		public UIElement SourceElement { get; private set; }

		/// <summary>
		/// The rectangle in the source element's coordinates; without an explicit one, the element's
		/// rendered bounds.
		/// </summary>
		public Rect SourceRect
		{
			get
			{
				if (this.rect.HasValue)
					return this.rect.Value;
				if (this.SourceElement == null)
					return Rect.Empty;
				return new Rect(new Point(0, 0), this.SourceElement.RenderSize);
			}
		}

		public double X { get { return this.GetRect(null).X; } }

		public double Y { get { return this.GetRect(null).Y; } }

		/// <summary>
		/// When set, the rectangle is cut to the part that lies inside Clip (for example a row cut
		/// to the visible part of its grid).
		/// </summary>
		public GlobalRectangle Clip { get; set; }

		/// <summary>
		/// The rectangle in target's coordinates (null for the root visual), cut to Clip.
		/// </summary>
		public Rect GetRect(UIElement target)
		{
			Rect source = this.SourceRect;
			if (source.IsEmpty)
				return source;
			Point topLeft = GlobalPoint.Transform(this.SourceElement, target, source.TopLeft);
			Point bottomRight = GlobalPoint.Transform(this.SourceElement, target, source.BottomRight);
			Rect r = new Rect(topLeft, bottomRight);
			if (this.Clip != null && this.Clip != this)
				r.Intersect(this.Clip.GetRect(target));
			return r;
		}
	}

	/// <summary>
	/// A point tied to the edges of a rectangle: OffsetLeft from its left edge, else OffsetRight
	/// from its right edge, else the horizontal centre; the same for top and bottom. NaN marks an
	/// unused offset.
	/// </summary>
	public class GlobalRelativePoint : GlobalPoint
	{
		public GlobalRelativePoint(GlobalRectangle rectangle, double offsetLeft, double offsetTop, double offsetRight, double offsetBottom)
			: base(rectangle.SourceElement, new Point(0, 0))
		{
			this.Rectangle = rectangle;
			this.OffsetLeft = offsetLeft;
			this.OffsetTop = offsetTop;
			this.OffsetRight = offsetRight;
			this.OffsetBottom = offsetBottom;
		}

		/// <summary>
		/// The centre of the rectangle.
		/// </summary>
		public GlobalRelativePoint(GlobalRectangle rectangle)
			: this(rectangle, double.NaN, double.NaN, double.NaN, double.NaN)
		{
		}

		/// <summary>
		/// The point tied to the bounds of element; an offset left out is not used (Create(element,
		/// -5.0) is 5 left of its left edge, vertically centred; Create(element, right: 5.0) is 5
		/// right of its right edge).
		/// </summary>
		public static GlobalRelativePoint Create(UIElement element, double left = double.NaN, double top = double.NaN, double right = double.NaN, double bottom = double.NaN)
		{
			return new GlobalRelativePoint(new GlobalRectangle(element), left, top, right, bottom);
		}

		public GlobalRectangle Rectangle { get; private set; }
		public double OffsetLeft { get; set; }
		public double OffsetTop { get; private set; }
		public double OffsetRight { get; set; }
		public double OffsetBottom { get; private set; }

		public override Point GetPoint(UIElement target)
		{
			Rect r = this.Rectangle.GetRect(target);
			if (r.IsEmpty)
				return new Point(0, 0);
			return new Point(Resolve(r.Left, r.Right, this.OffsetLeft, this.OffsetRight),
				Resolve(r.Top, r.Bottom, this.OffsetTop, this.OffsetBottom));
		}

		internal static double Resolve(double near, double far, double offsetNear, double offsetFar)
		{
			if (!double.IsNaN(offsetNear))
				return near + offsetNear;
			if (!double.IsNaN(offsetFar))
				return far + offsetFar;
			return (near + far) / 2;
		}
	}
}
