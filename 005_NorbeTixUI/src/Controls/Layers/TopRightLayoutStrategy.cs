using System;
using System.Windows;

namespace NorbeTix.UI.Controls.Layers
{
	/// <summary>
	/// Places the layer's content at its desired size in the top right corner of the layer; content
	/// taller than the layer is shrunk to it.
	/// </summary>
	public class TopRightLayoutStrategy : ISilverLayerLayoutStrategy
	{
		public Rect ArrangeContent(FrameworkElement content, Size finalSize)
		{
			double width = Math.Min(content.DesiredSize.Width, finalSize.Width);
			double height = Math.Min(content.DesiredSize.Height, finalSize.Height);
			Rect r = new Rect(finalSize.Width - width, 0, width, height);
			content.Arrange(r);
			return r;
		}
	}
}
