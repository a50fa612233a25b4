/*
 * A one-way binding converter that turns a string into an IPlatformAction through
 * PlatformActionHelper. It returns null for other target types, for non-string values and for
 * unrecognised strings, and ConvertBack always returns null.
 */
using System;
using System.Windows.Data;

namespace Welnotec.Controls.ReportDesigner
{
    public class PlatformActionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            IPlatformAction platformAction = null;
            if (targetType == typeof(IPlatformAction))
            {
                platformAction = PlatformActionHelper.BuildPlatformActionFromUrl(value as String);
            }
            return platformAction;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
