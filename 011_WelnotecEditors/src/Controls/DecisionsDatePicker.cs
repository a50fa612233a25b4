using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Welnotec.Editors.Controls
{
    /// <summary>
    /// Date picker of the editors and form components: shows dates in the user's short date
    /// format, lets the text box take a style of its own, and raises OnSubmit when Enter is
    /// pressed in it.
    /// </summary>
    public class DecisionsDatePicker : DatePicker
    {
        private Style textBoxStyle;

        /// <summary>
        /// Format the dates are shown in: the current culture's short date pattern.
        /// </summary>
        public static string GetDateFormat()
        {
            return CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
        }

        public DecisionsDatePicker()
        {
            // Also for keys the picker's text box handled (WPF's DatePicker handles Enter there).
            this.AddHandler(KeyDownEvent, new KeyEventHandler(OnPickerKeyDown), true);
        }

        /// <summary>
        /// Style of the text box part; applied when the template is (or already was) applied.
        /// </summary>
        public Style TextBoxStyle
        {
            get { return textBoxStyle; }
            set
            {
                textBoxStyle = value;
                ApplyTextBoxStyle();
            }
        }

        public event RoutedEventHandler OnSubmit;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            ApplyTextBoxStyle();
        }

        private void ApplyTextBoxStyle()
        {
            DatePickerTextBox box = GetTemplateChild("PART_TextBox") as DatePickerTextBox;
            if (box != null && textBoxStyle != null)
                box.Style = textBoxStyle;
        }

        private void OnPickerKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter && OnSubmit != null)
                OnSubmit(this, new RoutedEventArgs());
        }
    }

    /// <summary>
    /// The date picker the date editor and the form's date component place.
    /// </summary>
    public class CustomDatePicker : DecisionsDatePicker
    {
    }
}
