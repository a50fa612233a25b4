using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace NorbeTix.UI.XamlConverters
{
	/// <summary>
	/// Collapses an element when the bound value is true and shows it otherwise (null included).
	/// </summary>
	public class InvertBooleanToVisibilityConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return (value is bool && (bool)value) ? Visibility.Collapsed : Visibility.Visible;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return !(value is Visibility && (Visibility)value == Visibility.Visible);
		}
	}
}
