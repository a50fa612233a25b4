/*
 * Converts a nullable whole number to text and back for a two-way text box binding, showing null
 * as 'Auto'. ConvertBack keeps the first digit run not followed by 'x' or another digit, so '40
 * chars' gives 40 and 'Auto' gives null.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Data;

namespace Welnotec.Designers.Reports.Templates.Views
{
    internal class IntToTextConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (targetType == typeof(string))
                return value != null ? value.ToString() : "Auto";
            else
                return string.Empty;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter,
                                  System.Globalization.CultureInfo culture)
        {
            int? result = null;
            if (value is string && targetType == typeof(int?))
            {
                Regex pattern = new Regex(@"(?<!(\^|\d))?(\d+(\d+)?)(?!(x|\d))");
                Match m = pattern.Match((string)value);
                // Convert.ToInt32 throws OverflowException when the digits exceed the int range.
                if (m.Success) result = System.Convert.ToInt32(m.Value);
            }

            return result;
        }
    }
}
