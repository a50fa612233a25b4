/*
 * Finds the element's adorner layer provider and asks it for the layer with the given id,
 * returning null when no provider exists.
 */
using System.Windows;
using NorbeTix.UI.Providers;

namespace NorbeTix.UI.Adorners {
	public static class AdornerLayerProviderExtenders {
		public static IAdornerLayer GetAdornerLayer(this UIElement element, string id) {
			var layerProvider = element.GetProvidedStuff<IAdornerLayerProvider>();
			if (layerProvider == null)
				return null;
			else
				return layerProvider.GetAdornerLayer(id);
		}
	}
}
