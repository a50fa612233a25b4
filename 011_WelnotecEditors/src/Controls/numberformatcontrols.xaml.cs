/*
 * Keeps a composite number format string such as "{0:F2} kg" in sync with three parts: a
 * one-character specifier, a digit count and a suffix. Changing a part rebuilds FormatString
 * through CreateFormatString. Setting FormatString splits it back into the parts through
 * ParseFormatString. That parse suspends the part handlers so that it does not rebuild
 * FormatString while it is still reading it.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI;

namespace Welnotec.Editors.Controls
{
    public partial class NumberFormatControl : ContentControl
    {

        public static readonly DependencyProperty NumberOfDecimalPlacesProperty =
                DependencyProperty.Register("NumberOfDecimalPlaces", typeof(int?), typeof(NumberFormatControl),
                   new PropertyMetadata(null, OnNumberOfDecimalPlacesPropertyChanged));
        public int? NumberOfDecimalPlaces
        {
            get { return (int?) GetValue(NumberOfDecimalPlacesProperty); }
            protected internal set
            {
                SetValue(NumberOfDecimalPlacesProperty, value);
            }
        }
        protected static void OnNumberOfDecimalPlacesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = (d as NumberFormatControl);

            // Skipped while ParseFormatString is filling the parts from an incoming FormatString.
            if (item == null || item.AreHandlersSuspended()) return;
            item.FormatString = item.CreateFormatString();
        }



        public static readonly DependencyProperty FormatStringProperty =
                DependencyProperty.Register("FormatString", typeof(string), typeof(NumberFormatControl),
                   new PropertyMetadata(null, OnFormatStringPropertyChanged));
        public string FormatString
        {
            get { return (string)GetValue(FormatStringProperty); }
            set
            {
                SetValue(FormatStringProperty, value);
            }
        }

        private static void OnFormatStringPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = (d as NumberFormatControl);
            if (item == null) return;
            // Runs on every change, including the rebuilds done by the part handlers; the re-parse
            // yields the same parts.
            item.ParseFormatString((string)e.NewValue);
        }



        public static readonly DependencyProperty FormatSpecifierProperty =
                DependencyProperty.Register("FormatSpecifier", typeof(string), typeof(NumberFormatControl),
                   new PropertyMetadata("F", OnFormatSpecifierPropertyChanged));
        public string FormatSpecifier
        {
            get { return (string)GetValue(FormatSpecifierProperty); }
            set
            {
                SetValue(FormatSpecifierProperty, value);
            }
        }

        protected static void OnFormatSpecifierPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = (d as NumberFormatControl);

            if (item == null || item.AreHandlersSuspended()) return;
            item.FormatString = item.CreateFormatString();
        }


        public static readonly DependencyProperty AppendStringProperty =
                DependencyProperty.Register("AppendString", typeof(string), typeof(NumberFormatControl),
                   new PropertyMetadata(null, OnAppendStringPropertyChanged));
        public string AppendString
        {
            get { return (string)GetValue(AppendStringProperty); }
            set
            {
                SetValue(AppendStringProperty, value);
            }
        }




        protected static void OnAppendStringPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = (d as NumberFormatControl);

            if (item == null || item.AreHandlersSuspended()) return;
            item.FormatString = item.CreateFormatString();
        }

        public NumberFormatControl()
        {

            InitializeComponent();
        }

        /// <summary>
        /// Creates the format string.
        /// </summary>
        /// <returns>System.String.</returns>
        protected string CreateFormatString()
        {
            var sb = new StringBuilder();
            sb.Append("{0:");
            sb.Append(FormatSpecifier);

            // The digit count is written only after a one-character specifier. For "F" with 2
            // places and suffix " kg", the result is "{0:F2} kg". A specifier such as "N0" drops
            // the count.
            if (NumberOfDecimalPlaces.HasValue && FormatSpecifier.Length == 1)
                sb.Append(NumberOfDecimalPlaces.Value);

            sb.Append("}");
            // A whitespace-only suffix is left out.
            if (!string.IsNullOrWhiteSpace(AppendString))
                sb.Append(AppendString);
            return sb.ToString();
        }


        /// <summary>
        /// Parses the format string.
        /// </summary>
        /// <param name="format">The format.</param>
        protected void ParseFormatString(string format)
        {
            // Shorter than "{0:F}", so nothing is parsed. Only the digit count is cleared here,
            // outside the suspension, so its handler can rebuild FormatString from the current
            // specifier and suffix.
            if (string.IsNullOrWhiteSpace(format) || format.Length < 5)
            {
                NumberOfDecimalPlaces = null;
                return;
            }
            ExtensionProperties.SetAreHandlersSuspended(this, true);
            try
            {

                // Index 3 is the character after "{0:". For "{0:F2} kg" that is "F".
                FormatSpecifier = format[3].ToString();

                // Text after the last "}" is the suffix. When "}" is the last character,
                // AppendString is cleared.
                var appendBracePosition = format.LastIndexOf("}");

                // For "{0:F2} kg", the last "}" is at 5 of length 9, so the suffix is the 3
                // characters " kg".
                if (appendBracePosition != format.Length - 1) //the closing brace of "{0:" isn't the last character
                    AppendString = format.Substring(appendBracePosition + 1, format.Length - appendBracePosition - 1);
                else
                    AppendString = null;

                // Only one digit is read, so "{0:F12}" gives 1 place. With no digit,
                // NumberOfDecimalPlaces is cleared.
                if (format.Length > 4 && char.IsDigit(format[4]))
                    NumberOfDecimalPlaces = Convert.ToInt32(format[4].ToString());
                else
                    NumberOfDecimalPlaces = null;
            }
            finally
            {
                ExtensionProperties.SetAreHandlersSuspended(this, false);
            }

        }
    }
}
