using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace NorbeTix.UI.XamlConverters
{
	/// <summary>
	/// False for a visible element, true otherwise (e.g. a button enabled while a panel is hidden).
	/// </summary>
	public class InvertVisibilityToBooleanConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return !(value is Visibility && (Visibility)value == Visibility.Visible);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return (value is bool && (bool)value) ? Visibility.Collapsed : Visibility.Visible;
		}
	}
}
