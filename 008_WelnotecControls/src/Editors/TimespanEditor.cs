/*
 * Edits a TimeSpan through a TextBox that holds it in the invariant "c" format. The EditorValue
 * getter re-parses the text on every read. It returns the typed value if that text is valid, and
 * otherwise the last valid one. On lost focus with a property-grid context, valid text is
 * submitted and invalid text is reset to the last valid value. ReadValue loads the bound value and
 * uses zero for anything that is not a TimeSpan.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Core;

namespace Welnotec.Controls.Editors
{
    /// <summary>
    /// Edits a TimeSpan as text ("d.hh:mm:ss"). Registered with the property grid as "timespan" and
    /// used directly by the get-time-span action dialog through EditorValue.
    /// </summary>
    public class TimespanEditor : EditorBase
    {
        private readonly TextBox textBox;
        private TimeSpan editorValue;

        public TimespanEditor()
        {
            this.textBox = new TextBox { MinHeight = 23 };
            this.textBox.LostFocus += this.OnTextBoxLostFocus;
            this.Content = this.textBox;
            this.HorizontalContentAlignment = HorizontalAlignment.Stretch;
            // Going through the setter fills the box with "00:00:00" from the start.
            this.EditorValue = TimeSpan.Zero;
        }

        public override PropertyEditorLabelPlacement LabelPlacement
        {
            get { return PropertyEditorLabelPlacement.Left; }
        }

        /// <summary>The value shown; text that does not parse keeps the last valid value.</summary>
        public TimeSpan EditorValue
        {
            get
            {
                this.ParseText();
                return this.editorValue;
            }
            set
            {
                this.editorValue = value;
                // For one day, two hours, three minutes and four seconds, "c" writes "1.02:03:04",
                // which the invariant TryParse reads back unchanged.
                this.textBox.Text = value.ToString("c", CultureInfo.InvariantCulture);
            }
        }

        private bool ParseText()
        {
            TimeSpan parsed;
            if (!TimeSpan.TryParse(this.textBox.Text, CultureInfo.InvariantCulture, out parsed)) return false;
            this.editorValue = parsed;
            return true;
        }

        private void OnTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            // Without a context there is nothing to submit to, so the text stays as typed.
            // EditorValue still parses it when read.
            if (this.context == null) return;
            if (this.ParseText()) this.SubmitValue();
            else this.EditorValue = this.editorValue;
        }

        public override void ReadValue()
        {
            object value = this.GetValue();
            this.EditorValue = value is TimeSpan ? (TimeSpan)value : TimeSpan.Zero;
        }

        public override void SubmitValue()
        {
            if (this.context == null) return;
            // Reading EditorValue parses the current text first, so text typed but not yet blurred
            // is what gets submitted.
            this.SetValue(this.EditorValue);
        }
    }
}
