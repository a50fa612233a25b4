using System.Windows;

namespace NorbeTix.UI.Adorners
{
	/// <summary>
	/// The adorner layer calls without positions: a new adorner sits at 0, 0 of its target, one
	/// already placed keeps its PositionX / PositionY.
	/// </summary>
	public static class AdornerLayerExtenders
	{
		public static void AddAdorner(this IAdornerLayer layer, UIElement target, UIElement adorner)
		{
			layer.AddAdorner(target, adorner, AdornerLayer.GetPositionX(adorner), AdornerLayer.GetPositionY(adorner));
		}

		public static void EnsureAdorner(this IAdornerLayer layer, UIElement target, UIElement adorner)
		{
			layer.EnsureAdorner(target, adorner, AdornerLayer.GetPositionX(adorner), AdornerLayer.GetPositionY(adorner));
		}

		/// <summary>
		/// Places the adorner again where its target now is.
		/// </summary>
		public static void UpdateAdorner(this IAdornerLayer layer, UIElement adorner)
		{
			layer.UpdateAdorner(adorner, AdornerLayer.GetPositionX(adorner), AdornerLayer.GetPositionY(adorner));
		}
	}
}
