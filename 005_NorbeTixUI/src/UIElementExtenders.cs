using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NorbeTix.UI.Themes;

namespace NorbeTix.UI
{
	/// <summary>
	/// Shorthands on elements and mouse events.
	/// </summary>
	public static class UIElementExtenders
	{
		/// <summary>
		/// The mouse position in the root visual's coordinates.
		/// </summary>
		public static GlobalPoint GetRootVisualPoint(this MouseEventArgs e)
		{
			return new GlobalPoint(e).GetRootVisualPoint();
		}

		/// <summary>
		/// The innermost element of type T inside root under the point (null when none).
		/// </summary>
		public static T GetElementOfType<T>(this UIElement root, GlobalPoint point) where T : class
		{
			if (root == null || point == null)
				return null;
			System.Windows.Media.HitTestResult hit = System.Windows.Media.VisualTreeHelper.HitTest(root, point.GetPoint(root));
			for (DependencyObject current = hit == null ? null : hit.VisualHit; current != null; current = System.Windows.Media.VisualTreeHelper.GetParent(current))
			{
				T found = current as T;
				if (found != null)
					return found;
				if (current == root)
					break;
			}
			return null;
		}

		/// <summary>
		/// The element's Canvas/Panel Z index.
		/// </summary>
		public static int GetZIndex(this UIElement element)
		{
			return Panel.GetZIndex(element);
		}

		/// <summary>
		/// Styles the element with the current theme's style of the key.
		/// </summary>
		public static void SetStyleKey(this FrameworkElement element, string key)
		{
			ThemeManager.SetStyleKey(element, key);
		}
	}
}
