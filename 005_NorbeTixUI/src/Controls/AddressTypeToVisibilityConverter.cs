/*
 * Maps an AddressType to a Visibility, so that Global addresses collapse their element and every
 * other case shows it.
 */
using DecisionsFramework.ServiceLayer.Services.Organization;
using System;
using System.Windows;
using System.Windows.Data;

namespace NorbeTix.UI.Controls
{
    public class AddressTypeToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null && targetType == typeof(Visibility))
            {
                // The cast expects a boxed AddressType; null, or a target type other than
                // Visibility, falls through to Visible.
                if ((AddressType)value == AddressType.Global)
                    return Visibility.Collapsed;
            }
            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
