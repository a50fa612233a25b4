using System.Windows;
using System.Windows.Media;

namespace NorbeTix.UI.Controls.Layers
{
	/// <summary>
	/// A movable window showing an element, in the window layers. Content that is an
	/// ISilverWindowContent gives the window its title, whether it moves and closes (a null
	/// preference keeps the window's own) and its default size; the caller's settings after construction come last.
	/// </summary>
	public class SilverWindow : SilverWindowBase, NorbeTix.UI.Providers.IProvider<SilverWindowContent>
	{
		public SilverWindow(FrameworkElement content)
			: base(content)
		{
			this.CanMove = true;
			ISilverWindowContent preferences = content as ISilverWindowContent;
			if (preferences != null)
			{
				this.Title = preferences.WindowTitle;
				this.CanMove = preferences.CanMove ?? this.CanMove;
				this.CanClose = preferences.CanClose ?? this.CanClose;
				// The content's size for the window, where it sets none itself.
				if (preferences.DefaultWindowSize.HasValue && double.IsNaN(content.Width) && double.IsNaN(content.Height))
				{
					content.Width = preferences.DefaultWindowSize.Value.Width;
					content.Height = preferences.DefaultWindowSize.Value.Height;
				}
			}
			this.LayerGroupId = KnownSilverLayerGroups.WindowLayers;
		}

		public SilverWindowContent GetProvidedStuff()
		{
			return new SilverWindowContent(this);
		}

		/// <summary>
		/// Maximizes the window that shows the element.
		/// </summary>
		public static void MaximizeWindow(FrameworkElement content)
		{
			SilverWindowBase window = FindWindow(content);
			if (window != null)
				window.WindowState = SilverWindowState.Maximized;
		}

		/// <summary>
		/// Gives the window that shows the element its normal size again.
		/// </summary>
		public static void RestoreWindow(FrameworkElement content)
		{
			SilverWindowBase window = FindWindow(content);
			if (window != null)
				window.WindowState = SilverWindowState.Normal;
		}

		/// <summary>
		/// The window that shows the element (the nearest above it).
		/// </summary>
		internal static SilverWindowBase FindWindow(DependencyObject element)
		{
			while (element != null && !(element is SilverWindowBase))
				element = VisualTreeHelper.GetParent(element) ?? (element is FrameworkElement ? ((FrameworkElement)element).Parent : null);
			return element as SilverWindowBase;
		}
	}
}
