using System.Windows;
using System.Windows.Data;
using NorbeTix.UI.Controls.PropertyGrid;
using Welnotec.Editors.Controls;

namespace Welnotec.Editors {
    /// <summary>
    /// Editor to edit StringFormat options
    /// </summary>
    public class StringFormatEditor : LabeledEditorBase {
        /// <summary>
        /// Control used on the inside to edit the string format
        /// </summary>
        private StringFormatControl control;

        /// <summary>
        /// Initializes a new instance of <see cref="StringFormatEditor"/>. Hooks into the property change of the child control
        /// </summary>
        public StringFormatEditor() {
            this.control = new StringFormatControl();
            this.Content = this.control;

            // The attached property exists only so its change callback fires whenever the
            // control's FormatString changes; every change, including those made by ReadValue,
            // writes the value back.
            Binding binding = new Binding("FormatString") { Source = this.control };
            FormatStringListener.Listen(this.control, binding, this.WriteValue);
        }

        /// <summary>
        /// Used to disable databinding if the user has control focus
        /// </summary>
        /// <returns>True if the user doesn't have focus of thie editor</returns>
        protected override bool ShouldReadValue() {
            // Skipping reads while focused keeps grid refreshes from replacing the format the user
            // is editing.
            return !IsFocused;
        }

        /// <summary>
        /// Initial value of the control. 
        /// </summary>
        public override void ReadValue() {
            this.control.FormatString = (string)this.GetValue();
        }

        /// <summary>
        /// Writes the new value to the backend object
        /// </summary>
        private void WriteValue() {
            this.SetValue(this.control.FormatString);
        }
    }
}
