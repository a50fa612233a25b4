/*
 * Edits a number format string with a NumberFormatControl. ReadValue puts the property value into
 * the control, and FormatStringListener watches the control's FormatString binding and calls
 * WriteValue to store changes.
 */
using System.Windows;
using System.Windows.Data;
using Welnotec.Editors.Controls;

namespace Welnotec.Editors
{
    public class NumberFormatEditor : LabeledEditorBase
    {

        private NumberFormatControl control;

        public NumberFormatEditor()
        {
            control = new NumberFormatControl();
            base.Content = control;

            Binding b = new Binding("FormatString")
            {
                Source = control,
            };

            FormatStringListener.Listen(control, b, this.WriteValue);
        }

        public override void ReadValue()
        {
            // The explicit cast throws if the property holds a non-string value. A null value
            // passes through.
            control.FormatString = (string)GetValue();
        }

        private void WriteValue()
        {
            SetValue(control.FormatString);
        }
    }
}
