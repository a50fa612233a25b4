/*
 * A content control that carries a FormatString value as a dependency property, so the value can
 * be bound or styled; the rest of its markup comes from XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welnotec.Editors.Controls
{
    public partial class StringFormatControl : ContentControl
    {
        /// <summary>
        /// Registered with null metadata, so the default is null and no change callback runs.
        /// </summary>
        public static readonly DependencyProperty FormatStringProperty = DependencyProperty.Register("FormatString", typeof(string), typeof(StringFormatControl), null);
        public string FormatString
        {
            get { return (string)GetValue(FormatStringProperty); }
            set { SetValue(FormatStringProperty, value); }
        }

        public StringFormatControl()
        {
            // Required to initialize variables
            InitializeComponent();
        }
    }
}
