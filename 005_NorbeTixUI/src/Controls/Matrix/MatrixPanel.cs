/*
 * Scrolls a matrix view without moving its children one by one. All visuals sit on one canvas, and
 * scrolling shifts that canvas by a negative translation; the offsets are read back from that
 * translation, so the transform is the only store of the scroll position. Each change of extent,
 * viewport or offset goes through one clamp and tells the owning ScrollViewer to update its bars.
 * When the position actually moved, Refresh hands the newly visible rectangle to RenderAction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace NorbeTix.UI.Controls.Matrix
{
	/// <summary>
	/// A scrolling canvas for the parts of a matrix view. Its Extent is set by the view; the
	/// visible part is Viewport at the offsets, and each time that changes RenderAction is asked
	/// to draw the visible area (the view builds only the visuals there).
	/// </summary>
	public class MatrixPanel : ContentControl, IScrollInfo
	{
		private readonly Canvas canvas = new Canvas();
		private readonly TranslateTransform offset = new TranslateTransform();
		private Size extent;
		private Size viewport;

		public MatrixPanel()
		{
			this.canvas.RenderTransform = this.offset;
			base.Content = this.canvas;
			// Clipping hides the parts of the larger canvas that lie outside the viewport.
			this.ClipToBounds = true;
			this.SmallScrollIncrement = new Size(16, 16);
			// A resize changes what is visible, so the visible area is drawn again.
			this.SizeChanged += (s, e) => this.Refresh();
		}

		/// <summary>
		/// The canvas the visuals are placed on (Canvas.Left / Top).
		/// </summary>
		public new Canvas Content
		{
			get { return this.canvas; }
		}

		/// <summary>
		/// Draws the given visible area.
		/// </summary>
		public Action<Rect> RenderAction { get; set; }

		public Size SmallScrollIncrement { get; set; }

		public Size Extent
		{
			get { return this.extent; }
			set
			{
				this.extent = value;
				this.canvas.Width = value.Width;
				this.canvas.Height = value.Height;
				// A smaller extent can leave the offsets past the end, so they are pulled back
				// inside it.
				this.ClampOffsets();
				if (this.ScrollOwner != null)
					this.ScrollOwner.InvalidateScrollInfo();
			}
		}

		public void AddChild(UIElement child)
		{
			this.canvas.Children.Add(child);
		}

		public void Clear()
		{
			this.canvas.Children.Clear();
		}

		public IEnumerable<T> GetChildren<T>()
		{
			// The array is a snapshot, so callers may add or remove children while going over it.
			return this.canvas.Children.OfType<T>().ToArray();
		}

		/// <summary>
		/// Asks RenderAction to draw the visible area again.
		/// </summary>
		public void Refresh()
		{
			if (this.RenderAction != null)
				this.RenderAction(new Rect(this.HorizontalOffset, this.VerticalOffset, this.ViewportWidth, this.ViewportHeight));
		}

		public ScrollBar HorizontalScrollbar
		{
			get { return this.FindScrollBar("PART_HorizontalScrollBar"); }
		}

		public ScrollBar VerticalScrollbar
		{
			get { return this.FindScrollBar("PART_VerticalScrollBar"); }
		}

		private ScrollBar FindScrollBar(string name)
		{
			if (this.ScrollOwner == null || this.ScrollOwner.Template == null)
				return null;
			// The bars are named parts of the owning ScrollViewer's template; the result is null
			// without an owner or an applied template.
			return this.ScrollOwner.Template.FindName(name, this.ScrollOwner) as ScrollBar;
		}

		protected override Size MeasureOverride(Size constraint)
		{
			this.canvas.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
			// Under an unbounded constraint the panel asks for its whole extent; otherwise it
			// takes all the space offered, and that space becomes the viewport.
			Size size = new Size(double.IsInfinity(constraint.Width) ? this.extent.Width : constraint.Width, double.IsInfinity(constraint.Height) ? this.extent.Height : constraint.Height);
			this.UpdateViewport(size);
			return size;
		}

		protected override Size ArrangeOverride(Size arrangeBounds)
		{
			this.canvas.Arrange(new Rect(new Point(0, 0), new Size(Math.Max(this.extent.Width, arrangeBounds.Width), Math.Max(this.extent.Height, arrangeBounds.Height))));
			this.UpdateViewport(arrangeBounds);
			return arrangeBounds;
		}

		private void UpdateViewport(Size size)
		{
			// Equal sizes return early, so repeated layout passes don't invalidate the scroll
			// owner again.
			if (this.viewport == size)
				return;
			this.viewport = size;
			this.ClampOffsets();
			if (this.ScrollOwner != null)
				this.ScrollOwner.InvalidateScrollInfo();
		}

		private void ClampOffsets()
		{
			this.SetOffsets(this.HorizontalOffset, this.VerticalOffset, false);
		}

		private void SetOffsets(double horizontal, double vertical, bool refresh)
		{
			// The offset is clamped to the range 0 to extent minus viewport, or to 0 when that
			// axis can't scroll: an extent of 1000, a viewport of 300 and a request of 900 give
			// 700, and an extent smaller than the viewport gives 0.
			horizontal = this.CanHorizontallyScroll ? Math.Max(0, Math.Min(horizontal, this.ExtentWidth - this.ViewportWidth)) : 0;
			vertical = this.CanVerticallyScroll ? Math.Max(0, Math.Min(vertical, this.ExtentHeight - this.ViewportHeight)) : 0;
			bool changed = horizontal != this.HorizontalOffset || vertical != this.VerticalOffset;
			this.offset.X = -horizontal;
			this.offset.Y = -vertical;
			if (changed && this.ScrollOwner != null)
				this.ScrollOwner.InvalidateScrollInfo();
			// refresh forces a redraw even when the offsets stayed put; ClampOffsets passes false,
			// so it redraws only if clamping moved them.
			if (changed || refresh)
				this.Refresh();
		}

		#region IScrollInfo

		public bool CanHorizontallyScroll { get; set; }
		public bool CanVerticallyScroll { get; set; }
		public double ExtentWidth { get { return this.extent.Width; } }
		public double ExtentHeight { get { return this.extent.Height; } }
		public double ViewportWidth { get { return this.viewport.Width; } }
		public double ViewportHeight { get { return this.viewport.Height; } }
		public double HorizontalOffset { get { return -this.offset.X; } }
		public double VerticalOffset { get { return -this.offset.Y; } }
		public ScrollViewer ScrollOwner { get; set; }

		public void SetHorizontalOffset(double offset) { this.SetOffsets(offset, this.VerticalOffset, false); }
		public void SetVerticalOffset(double offset) { this.SetOffsets(this.HorizontalOffset, offset, false); }
		/// <summary>
		/// Line steps move by SmallScrollIncrement (16 by default), page steps by a whole viewport,
		/// and the wheel moves like the line steps; SetOffsets clamps each one.
		/// </summary>
		public void LineUp() { this.SetVerticalOffset(this.VerticalOffset - this.SmallScrollIncrement.Height); }
		public void LineDown() { this.SetVerticalOffset(this.VerticalOffset + this.SmallScrollIncrement.Height); }
		public void LineLeft() { this.SetHorizontalOffset(this.HorizontalOffset - this.SmallScrollIncrement.Width); }
		public void LineRight() { this.SetHorizontalOffset(this.HorizontalOffset + this.SmallScrollIncrement.Width); }
		public void PageUp() { this.SetVerticalOffset(this.VerticalOffset - this.ViewportHeight); }
		public void PageDown() { this.SetVerticalOffset(this.VerticalOffset + this.ViewportHeight); }
		public void PageLeft() { this.SetHorizontalOffset(this.HorizontalOffset - this.ViewportWidth); }
		public void PageRight() { this.SetHorizontalOffset(this.HorizontalOffset + this.ViewportWidth); }
		public void MouseWheelUp() { this.LineUp(); }
		public void MouseWheelDown() { this.LineDown(); }
		public void MouseWheelLeft() { this.LineLeft(); }
		public void MouseWheelRight() { this.LineRight(); }

		public Rect MakeVisible(Visual visual, Rect rectangle)
		{
			// The rectangle is returned as given, and no scrolling is done to bring it into view.
			return rectangle;
		}

		#endregion
	}
}
