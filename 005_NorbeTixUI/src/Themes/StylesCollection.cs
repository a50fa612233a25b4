using System.Collections.Generic;
using System.Windows;

namespace NorbeTix.UI.Themes
{
	/// <summary>
	/// A named style in a control's styles collection.
	/// </summary>
	public class StyleInfo
	{
		public string Key { get; set; }

		public Style Value { get; set; }
	}

	/// <summary>
	/// The styles a theme hands a composite control for its parts (such as a grid's EditCellStyle
	/// or a menu's ScrollBarStyle), by name.
	/// </summary>
	public class StylesCollection : List<StyleInfo>
	{
	}

	/// <summary>
	/// Attached theme properties: Styles holds the StylesCollection a theme gives an element.
	/// </summary>
	public static class ThemeProperties
	{
		public static readonly DependencyProperty StylesProperty =
			DependencyProperty.RegisterAttached("Styles", typeof(StylesCollection), typeof(ThemeProperties), new PropertyMetadata(null));

		public static StylesCollection GetStyles(DependencyObject element)
		{
			return (StylesCollection)element.GetValue(StylesProperty);
		}

		public static void SetStyles(DependencyObject element, StylesCollection value)
		{
			element.SetValue(StylesProperty, value);
		}
	}
}
