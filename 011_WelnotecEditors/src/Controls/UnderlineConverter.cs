/*
 * A one-way converter that maps true to an underline decoration and false to no decoration.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Welnotec.Editors.Controls
{
    public class UnderlineConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            // The value must be a boxed bool; a null or any other type makes the unboxing cast
            // throw.
            bool fl = (bool)value;


            if (fl == true)
                return TextDecorations.Underline;
            else
                return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only, so a two-way binding that writes back through it will throw.
            throw new NotSupportedException();
        }
    }
}
