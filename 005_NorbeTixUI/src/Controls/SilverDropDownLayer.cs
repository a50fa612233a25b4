using System.Windows;
using NorbeTix.UI.Controls.Layers;

namespace NorbeTix.UI.Controls
{
	/// <summary>
	/// A layer without overlay that shows its content attached to an element (see
	/// AttachedLayoutStrategy for the offsets and alignments).
	/// </summary>
	public class SilverDropDownLayer : SilverLayer
	{
		public SilverDropDownLayer()
		{
			this.ShowOverlay = false;
			this.LayerGroupId = KnownSilverLayerGroups.TopMostLayers;
		}

		public void Show(FrameworkElement target, double offsetLeft, double offsetTop, double offsetRight, double offsetBottom, bool makeSameWidth, bool makeSameHeight, HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment)
		{
			this.LayoutStrategy = new AttachedLayoutStrategy(new GlobalRectangle(target), offsetLeft, offsetTop, offsetRight, offsetBottom, makeSameWidth, makeSameHeight);
			if (this.Content != null)
			{
				this.Content.HorizontalAlignment = horizontalAlignment;
				this.Content.VerticalAlignment = verticalAlignment;
			}
			this.Show();
		}
	}
}
