/*
 * Maps a boolean binding value to visibility: true shows the element, while false or null
 * collapses it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Welnotec.Designers.DatabaseIntegration.Controls
{
    public class VisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A value that is not null and not a bool fails the cast with an InvalidCastException.
            return (value != null && (bool)value) ? Visibility.Visible : Visibility.Collapsed;   
         
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any visibility other than Visible maps back to false.
            return (Visibility)value == Visibility.Visible;
        }
    }
}
