using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Welnotec.Editors.Controls
{
    /// <summary>
    /// Date and time in one row: a date picker for the day and a text box for the time of day.
    /// SelectedDateTime is null while no date is chosen; DateTimeChanged is raised on each change
    /// made by the user.
    /// </summary>
    public class CompactDateTimePicker : UserControl
    {
        private readonly DecisionsDatePicker datePicker;
        private readonly TextBox timeBox;
        private DateTime? selectedDateTime;
        private bool isUpdating;

        public event EventHandler DateTimeChanged;

        public CompactDateTimePicker()
        {
            Grid grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });

            datePicker = new DecisionsDatePicker();
            datePicker.SelectedDateChanged += (s, e) => OnPartChanged();
            grid.Children.Add(datePicker);

            timeBox = new TextBox() { MinWidth = 60, Margin = new Thickness(4, 0, 0, 0) };
            timeBox.LostFocus += (s, e) => OnPartChanged();
            timeBox.KeyDown += (s, e) => { if (e.Key == Key.Enter) OnPartChanged(); };
            Grid.SetColumn(timeBox, 1);
            grid.Children.Add(timeBox);

            Content = grid;
        }

        public DateTime? SelectedDateTime
        {
            get { return selectedDateTime; }
            set
            {
                selectedDateTime = value;
                isUpdating = true;
                try
                {
                    datePicker.SelectedDate = value.HasValue ? value.Value.Date : (DateTime?)null;
                    timeBox.Text = value.HasValue ? value.Value.ToString("t", CultureInfo.CurrentCulture) : string.Empty;
                }
                finally
                {
                    isUpdating = false;
                }
            }
        }

        /// <summary>
        /// Combines the picked day with the typed time; text that is no time keeps the previous
        /// time of day (midnight when there was none) and is shown again as that time.
        /// </summary>
        private void OnPartChanged()
        {
            if (isUpdating)
                return;

            DateTime? newValue = null;
            if (datePicker.SelectedDate.HasValue)
            {
                TimeSpan time = selectedDateTime.HasValue ? selectedDateTime.Value.TimeOfDay : TimeSpan.Zero;
                DateTime typed;
                if (!string.IsNullOrWhiteSpace(timeBox.Text) && DateTime.TryParse(timeBox.Text, CultureInfo.CurrentCulture, DateTimeStyles.NoCurrentDateDefault, out typed))
                    time = typed.TimeOfDay;
                newValue = datePicker.SelectedDate.Value.Date + time;
            }

            bool changed = newValue != selectedDateTime;
            SelectedDateTime = newValue;
            if (changed && DateTimeChanged != null)
                DateTimeChanged(this, EventArgs.Empty);
        }
    }
}
