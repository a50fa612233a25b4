/*
 * Formats an Address as a multi-line display string for one-way WPF binding: street lines, then
 * city and county, state and postal code, country, and a coordinate line, each joined by newlines.
 * Any value that is not an Address is returned unchanged, and ConvertBack always returns null.
 */
using NorbeTix.UI.Controls;
using DecisionsFramework.ServiceLayer.Services.Organization;
using System;
using System.Linq;
using System.Windows.Data;
namespace NorbeTix.UI.Controls
{
    public class AddressToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The 'is' test sends null and every other type to the else branch, which returns the
            // value as given.
            if (value is Address)
            {
                Address val = value as Address;
                string streetAddress = string.Empty;
                string cityCounty = string.Empty;
                string stateProvince;
                string latLong = string.Empty;

                // Street lines are stacked with newlines, so lines "A" and "B" give "A\nB".
                if (!string.IsNullOrEmpty(val.AddressLine1))
                    streetAddress = val.AddressLine1;
                if (!string.IsNullOrEmpty(val.AddressLine2))
                    streetAddress = string.Format("{0}\n{1}", streetAddress, val.AddressLine2);
                if (!string.IsNullOrEmpty(val.AddressLine3))
                    streetAddress = string.Format("{0}\n{1}", streetAddress, val.AddressLine3);

                // City and county share one line, as do state and postal code; City "X" with
                // County "Y" gives "X, Y", and an empty City leaves County alone.
                if (!string.IsNullOrEmpty(val.City))
                    cityCounty = string.Join(", ", val.City, val.County);
                else
                    cityCounty = val.County;
                if (!string.IsNullOrEmpty(val.State))
                    stateProvince = string.Join(", ", val.State, val.PostalCode);
                else
                    stateProvince = val.PostalCode;

                // The coordinate line is left out only when Latitude and Longitude are both
                // exactly 0.0; string.Format here uses the current thread culture, not the culture
                // argument.
                if (val.Latitude != 0.0 || val.Longitude != 0.0)
                    latLong = string.Format("{0}, {1}", val.Latitude, val.Longitude);

                // Sections are added in a fixed order, each after a newline, and each is skipped
                // when empty.
                string resultString = streetAddress;
                if (!string.IsNullOrEmpty(cityCounty))
                    resultString = string.Format("{0}\n{1}", resultString, cityCounty);
                if (!string.IsNullOrEmpty(stateProvince))
                    resultString = string.Format("{0}\n{1}", resultString, stateProvince);
                if (!string.IsNullOrEmpty(val.Country))
                    resultString = string.Format("{0}\n{1}", resultString, val.Country);
                if (!string.IsNullOrEmpty(latLong))
                    resultString = string.Format("{0}\n{1}", resultString, latLong);

                return resultString;
            }
            else
                return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only: edits in the target are never turned back into an Address.
            return null;
        }
    }
}
