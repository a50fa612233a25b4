// Stand-in for the Silverlight Toolkit's System.Windows.Controls.TimePicker: an editable drop-down of the times
// of day every PopupMinutesInterval minutes. Picking a time, or typing one and leaving the box (or pressing
// Enter), sets Value (the time on the date of the previous value, today when there was none) and raises
// ValueChanged. Empty text clears Value; text that is no time shows the previous value again.
using System;
using System.Globalization;
using System.Windows.Input;

namespace System.Windows.Controls
{
    public partial class TimePicker : ComboBox
    {
        private int popupMinutesInterval = 30;
        private DateTime? value;
        private bool isUpdating;

        public event RoutedPropertyChangedEventHandler<DateTime?> ValueChanged;

        public TimePicker()
        {
            IsEditable = true;
            FillItems();
            SelectionChanged += (s, e) => { if (!isUpdating && SelectedItem is string) Commit((string)SelectedItem); };
            LostFocus += (s, e) => Commit(Text);
            KeyDown += (s, e) => { if (e.Key == Key.Enter) Commit(Text); };
        }

        public int PopupMinutesInterval
        {
            get { return popupMinutesInterval; }
            set
            {
                popupMinutesInterval = value > 0 ? value : 30;
                FillItems();
            }
        }

        public DateTime? Value
        {
            get { return value; }
            set
            {
                DateTime? old = this.value;
                this.value = value;
                ShowValue();
                if (old != value && ValueChanged != null)
                    ValueChanged(this, new RoutedPropertyChangedEventArgs<DateTime?>(old, value));
            }
        }

        private void FillItems()
        {
            isUpdating = true;
            Items.Clear();
            for (int minutes = 0; minutes < 24 * 60; minutes += popupMinutesInterval)
                Items.Add(DateTime.Today.AddMinutes(minutes).ToString(TimePattern, CultureInfo.CurrentCulture));
            isUpdating = false;
            ShowValue();
        }

        private void ShowValue()
        {
            isUpdating = true;
            Text = value.HasValue ? value.Value.ToString(TimePattern, CultureInfo.CurrentCulture) : string.Empty;
            isUpdating = false;
        }

        private void Commit(string text)
        {
            if (isUpdating)
                return;
            if (string.IsNullOrWhiteSpace(text))
            {
                Value = null;
                return;
            }
            DateTime typed;
            if (!DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.NoCurrentDateDefault, out typed))
            {
                ShowValue();
                return;
            }
            DateTime day = value.HasValue ? value.Value.Date : DateTime.Today;
            Value = day + typed.TimeOfDay;
        }
    }
}
