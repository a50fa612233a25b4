using System.Windows;

namespace NorbeTix.UI.Controls.Layers
{
	/// <summary>
	/// Showing an element as a window.
	/// </summary>
	public static class Extenders
	{
		/// <summary>
		/// Shows the element in a dialog window with the title; returns the window.
		/// </summary>
		public static SilverWindowBase ShowInWindow(this FrameworkElement element, string title = null)
		{
			if (element == null)
				return null;
			SilverWindowBase window = new SilverWindowBase(element) { Title = title, LayerGroupId = KnownSilverLayerGroups.DialogLayers };
			window.Show();
			return window;
		}
	}
}
