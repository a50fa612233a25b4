/*
 * Converts between a fraction and a whole-percent string; any other pair of types throws
 * NotImplementedException.
 */
namespace Welnotec.Designers.Flows;

using System;
using System.Windows.Data;

public sealed class PercentConverter : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
	{
		if (value is double && targetType == typeof(string))
		{
			// Math.Round uses banker's rounding by default: 0.456 gives "46%", and 0.125 gives
			// 12.5, which rounds to "12%".
			double val = Math.Round((double)value * 100.0);
			return string.Format("{0}%", val);
		}
		else throw new NotImplementedException();
	}

	public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
	{
		if (value is string && targetType == typeof(double))
		{
			double val;
			// "46%" becomes 0.46; text that fails to parse becomes NaN and stays NaN after the
			// division.
			if (!Double.TryParse(((string)value).TrimEnd('%'), out val)) val = Double.NaN;
			val /= 100.0;
			return val;
		}
		else throw new NotImplementedException();
	}
}
