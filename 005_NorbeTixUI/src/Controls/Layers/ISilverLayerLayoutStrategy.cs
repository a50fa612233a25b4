using System.Windows;
using System.Windows.Controls;

namespace NorbeTix.UI.Controls.Layers
{
	/// <summary>
	/// Takes care of laying out the children of a silver layer
	/// </summary>
	public interface ISilverLayerLayoutStrategy
	{
		/// <summary>
		/// Arranges the child
		/// </summary>
		/// <param name="content"></param>
		/// <param name="finalSize"></param>
		Rect ArrangeContent(FrameworkElement content, Size finalSize);
	}
}
