using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using NorbeTix.UI.Controls.PropertyGrid;
using Welnotec.Controls;
using System.Diagnostics.CodeAnalysis;

namespace Welnotec.Editors {
    /// <summary>
    /// Editor for a time picker, provides a time picker that supports having a selection of
    /// 30 minutes on its drop down menu
    /// </summary>
    public class TimePickerEditor : LabeledEditorBase {
        /// <summary>
        /// Time picker instance
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "picker", Justification = "Removed on dispose")]
        System.Windows.Controls.TimePicker picker;

        /// <summary>
        /// Creates the time picker control
        /// </summary>
        public TimePickerEditor() {
            // The drop-down lists times every 30 minutes; a fixed width of 120 keeps the picker
            // left aligned rather than stretched.
            this.picker = new System.Windows.Controls.TimePicker() { Background = new SolidColorBrush(Colors.White), Width = 120, PopupMinutesInterval = 30, HorizontalAlignment = System.Windows.HorizontalAlignment.Left };
            this.Content = this.picker;
            this.picker.ValueChanged += this.OnTimePickerValueChanged;
        }

        /// <summary>
        /// Detaching the handler and clearing Content after base disposal stops value changes from
        /// reaching a disposed editor.
        /// </summary>
        protected override void Dispose(bool isDisposing) {
            base.Dispose(isDisposing);
            if(picker != null) {
                picker.ValueChanged -= this.OnTimePickerValueChanged;
                Content = null;
            }
        }

        /// <summary>
        /// When the time picker changes update the editor value
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="e">Event argument</param>
        private void OnTimePickerValueChanged(object sender, RoutedPropertyChangedEventArgs<DateTime?> e) {
            System.Windows.Controls.TimePicker picker = (System.Windows.Controls.TimePicker)sender;
            // Null is passed through, so clearing the picker writes a null time.
            SetValue(picker.Value);
        }

        /// <summary>
        /// When editor must be set, set the existing value
        /// </summary>
        public override void ReadValue() {
            // Setting Value here raises ValueChanged, which writes the same value straight back.
            this.picker.Value = GetValue<DateTime?>();
        }
    }
}
