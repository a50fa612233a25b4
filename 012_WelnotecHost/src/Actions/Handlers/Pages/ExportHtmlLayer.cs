/*
 * Wraps a framework element in a layer of the Dialog group and places the content itself, at the
 * content's desired size.
 */
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Controls.Layers;

namespace Welnotec.Host.Actions.Handlers.Pages
{
	public sealed class ExportHtmlLayer : SilverLayer, ISilverLayerLayoutStrategy
	{
		public ExportHtmlLayer(FrameworkElement content)
		{
			this.Content = content;
			// Because the layer is its own layout strategy, ArrangeContent below decides where the
			// content goes.
			this.LayoutStrategy = this;
			this.LayerGroupId = "Dialog";
		}

		public Rect ArrangeContent(FrameworkElement content, Size finalSize)
		{							
			var size = new Rect(finalSize.Width, finalSize.Height, content.DesiredSize.Width, content.DesiredSize.Height);
			content.Arrange(size);
			return size;
		}
	}
}
