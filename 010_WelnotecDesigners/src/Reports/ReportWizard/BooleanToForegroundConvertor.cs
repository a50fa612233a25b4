/*
 * Chooses a wizard step's foreground: an active step gets one brush even if it is also completed,
 * a completed step gets another, and any other step gets a hex color string. Converting back is
 * not supported.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace Welnotec.Designers.Reports.ReportWizard
{
	public class BooleanToForegroundConvertor : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			ReportWizardStep item = (ReportWizardStep)value;
			if (item.IsActive)
				return new SolidColorBrush(Color.FromArgb(255, 229, 115, 0));

			if (item.IsCompleted)
				return new SolidColorBrush(Color.FromArgb(255, 31, 41, 51));

			return "#FF737373";
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
