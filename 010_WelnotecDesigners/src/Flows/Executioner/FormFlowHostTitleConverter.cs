/*
 * A value converter that renders any bound value as display text for string targets.
 */
using System;
using System.Windows.Data;

namespace Welnotec.Designers.Flows.Executioner
{
	public sealed class FormFlowHostTitleConverter : System.Windows.Data.IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if(targetType == typeof(string))
			{
				// A null value becomes an empty string and non-strings use ToString; other target
				// types, and converting back, throw NotImplementedException.
				return value is string ? (string)value : (value == null ? string.Empty : value.ToString());
			}

			throw new NotImplementedException();
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
