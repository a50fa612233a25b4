using System;
using System.Windows;

namespace NorbeTix.UI.Controls.Layers
{
	/// <summary>
	/// Places layer content against a target rectangle. The offsets give an anchor point: target
	/// left + offsetLeft, else target right + offsetRight (NaN marks an unused offset; both unused
	/// is the centre), and the same vertically. The content's alignment says which of its edges
	/// sits on the anchor: a Left / Top aligned content starts there, a Right / Bottom aligned one
	/// ends there, a centred one is centred on it. So 0, NaN, NaN, 0 with Left / Top alignment
	/// opens below the target's left corner. The content can take the target's width or height,
	/// and is kept inside the layer.
	/// </summary>
	public class AttachedLayoutStrategy : ISilverLayerLayoutStrategy
	{
		private readonly GlobalRectangle target;
		private readonly double offsetLeft, offsetTop, offsetRight, offsetBottom;
		private readonly bool makeSameWidth, makeSameHeight;

		public AttachedLayoutStrategy(GlobalRectangle target, double offsetLeft, double offsetTop, double offsetRight, double offsetBottom, bool makeSameWidth, bool makeSameHeight)
		{
			if (target == null)
				throw new ArgumentNullException("target");
			this.target = target;
			this.offsetLeft = offsetLeft;
			this.offsetTop = offsetTop;
			this.offsetRight = offsetRight;
			this.offsetBottom = offsetBottom;
			this.makeSameWidth = makeSameWidth;
			this.makeSameHeight = makeSameHeight;
		}

		public Rect ArrangeContent(FrameworkElement content, Size finalSize)
		{
			Rect t = this.target.GetRect(VisualParent(content));
			if (t.IsEmpty)
				t = new Rect(0, 0, 0, 0);
			double width = this.makeSameWidth ? t.Width : content.DesiredSize.Width;
			double height = this.makeSameHeight ? t.Height : content.DesiredSize.Height;

			double anchorX = GlobalRelativePoint.Resolve(t.Left, t.Right, this.offsetLeft, this.offsetRight);
			double anchorY = GlobalRelativePoint.Resolve(t.Top, t.Bottom, this.offsetTop, this.offsetBottom);
			double x = content.HorizontalAlignment == HorizontalAlignment.Right ? anchorX - width
				: content.HorizontalAlignment == HorizontalAlignment.Center ? anchorX - width / 2 : anchorX;
			double y = content.VerticalAlignment == VerticalAlignment.Bottom ? anchorY - height
				: content.VerticalAlignment == VerticalAlignment.Center ? anchorY - height / 2 : anchorY;

			// Kept inside the layer where it fits.
			if (x + width > finalSize.Width) x = finalSize.Width - width;
			if (y + height > finalSize.Height) y = finalSize.Height - height;
			if (x < 0) x = 0;
			if (y < 0) y = 0;

			Rect r = new Rect(x, y, width, height);
			content.Arrange(r);
			return r;
		}

		private static UIElement VisualParent(FrameworkElement content)
		{
			return System.Windows.Media.VisualTreeHelper.GetParent(content) as UIElement;
		}
	}
}
