/*
 * Binding converter between the framework's Date values and text, used for Date report columns.
 * Convert turns a Date into a string only when the target type is string. ConvertBack parses a
 * string into a Date only when the target type is Date. Every other value passes through
 * unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using DecisionsFramework.Data.DataTypes;

namespace Welnotec.Controls.ReportDesigner
{
    public class DateValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;

            if (value.GetType() == typeof(Date) && targetType == typeof(string))
                return ((Date)value).ToString();

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;

            if (value.GetType() == typeof(string) && targetType == typeof(Date))
            {
                DateTime dt;
                // The parameterless-culture TryParse overload follows the current thread culture,
                // not the culture argument. Text that fails to parse falls through and comes back
                // as the original string.
                if (DateTime.TryParse((string) value, out dt))
                {
                    return new Date(dt);
                }
            }

            return value;
        }
    }
}
