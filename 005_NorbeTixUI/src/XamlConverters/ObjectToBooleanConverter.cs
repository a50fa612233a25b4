using System;
using System.Globalization;
using System.Windows.Data;

namespace NorbeTix.UI.XamlConverters
{
	/// <summary>
	/// Turns a bound value into a bool: a bool as it is, a string through bool.TryParse (other text
	/// is false), a number as non-zero, null as false and any other object as true.
	/// </summary>
	public class ObjectToBooleanConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
				return false;
			if (value is bool)
				return value;
			string text = value as string;
			if (text != null)
			{
				bool parsed;
				return bool.TryParse(text.Trim(), out parsed) && parsed;
			}
			if (value is IConvertible && value.GetType().IsPrimitive || value is decimal)
				return System.Convert.ToDouble(value, culture) != 0;
			return true;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return value is bool ? value : false;
		}
	}
}
