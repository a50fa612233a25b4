using System.Windows;

namespace Welnotec.Controls.Helpers
{
	public static class VisibilityHelper
	{
		/// <summary>
		/// False maps to Collapsed, so the element also gives up its layout space.
		/// </summary>
		public static Visibility GetVisualState(bool visible)
		{
			return visible ? Visibility.Visible
						   : Visibility.Collapsed;
		}

		/// <summary>
		/// Returns a boolean value to determine whether the specified UIElement is visible.
		/// </summary>
		/// <param name="control">The control.</param>
		public static bool IsVisible(this UIElement control)
		{
			// Only the element's own Visibility is checked; a collapsed ancestor still gives true
			// here.
			return control.Visibility == Visibility.Visible;
		}

		/// <summary>
		/// Sets the visibility of the specified UIElement according to the bool value.
		/// </summary>
		/// <param name="control">The control.</param>
		/// <param name="visible">if set to <c>true</c> [visible].</param>
		public static void SetVisible(this UIElement control, bool visible)
		{
			control.Visibility = visible ? Visibility.Visible
										 : Visibility.Collapsed;
		}
	}
}
