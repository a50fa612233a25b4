/*
 * Holds the state behind a month calendar: the calendar system, the day whose month is shown, an
 * optional selected day and optional start and end bounds. Each setter does nothing when the value
 * is unchanged and otherwise raises PropertyChanged with the property name. SelectedDay then also
 * raises SelectedDayChanged with the old and new values. The month helpers work on CurrentDay
 * unless they are given a date. They count leading days against the first weekday from
 * DateTimeHelper.GetCurrentDateFormat().
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
namespace Welnotec.Components.Page.ReportViewer.Calendar
{
    public class CalendarModel : INotifyPropertyChanged
    {
        System.Globalization.Calendar calendar;
        DateTime currentDay;
        DateTime? selectedDay;

        public event EventHandler<DayChangedEventArgs> SelectedDayChanged;

        /// <summary>
        /// Starts with the Gregorian calendar on today's date and no selected day.
        /// </summary>
        public CalendarModel()
        {
            calendar = new GregorianCalendar();
            currentDay = DateTime.Today;
        }

        public System.Globalization.Calendar Calendar
        {
            get
            {
                return calendar;
            }
            set
            {
                if (calendar != value)
                {
                    calendar = value;
                    OnPropertyChanged("Calendar");
                }
            }
        }
        public DateTime CurrentDay
        {
            get
            {
                return currentDay;
            }
            set
            {
                if (currentDay != value)
                {
                    currentDay = value;
                    OnPropertyChanged("CurrentDay");
                }
            }
        }
        public DateTime? SelectedDay
        {
            get
            {
                return selectedDay;
            }
            set
            {
                if (selectedDay != value)
                {
                    // The args are built before the field changes so OldDay holds the prior value;
                    // SelectedDayChanged listeners run after PropertyChanged listeners.
                    var eventlog = new DayChangedEventArgs(selectedDay, value);          
                    selectedDay = value;
                    OnPropertyChanged("SelectedDay");
                    if (SelectedDayChanged != null) SelectedDayChanged(this, eventlog);
                }          
            }
        }
        public DateTime? DisplayDateEnd
        {
            get;
            set;
        }
        internal DateTime DisplayDateRangeEnd
        {
            get
            {
                // An unset end means no upper bound, so null becomes DateTime.MaxValue; likewise
                // an unset start becomes DateTime.MinValue in DisplayDateRangeStart.
                return this.DisplayDateEnd.GetValueOrDefault(DateTime.MaxValue);
            }
        }

        public DateTime? DisplayDateStart
        {
            get;
            set;
        }

        internal DateTime DisplayDateRangeStart
        {
            get
            {
                return this.DisplayDateStart.GetValueOrDefault(DateTime.MinValue);
            }
        }

        public int PreviousMonthDays()
        {
            return PreviousMonthDays(currentDay);
        }

        public int PreviousMonthDays(DateTime firstOfMonth)
        {
            DayOfWeek weekday = calendar.GetDayOfWeek(firstOfMonth);
            // Adding 7 keeps the difference non-negative before the modulo. With Monday as the
            // first weekday and a Wednesday date, (3 - 1 + 7) % 7 = 2. A date that falls on the
            // first weekday gives 0, which becomes 7, so a full leading week is reported.
            int days = ((int)weekday - (int)DateTimeHelper.GetCurrentDateFormat().FirstDayOfWeek +7) % 7;
            return days==0?7:days;
        }

        public DateTime FirstDateOfMonth()
        {
            return FirstDateOfMonth(currentDay);
        }

        public DateTime FirstDateOfMonth(DateTime dateTime)
        {
            return DateTimeHelper.DiscardDayTime(dateTime);
        }

        public DateTime LastDateOfMonth()
        {
            return LastDateOfMonth(currentDay);
        }

        public DateTime LastDateOfMonth(DateTime dateTime)
        {
            // Takes the DateTime's own Year and Month and the chosen calendar's day count. For a
            // leap-year February the count is 29, giving the 29th at 23:59:59.
            int days = calendar.GetDaysInMonth(dateTime.Year, dateTime.Month);
            return new DateTime(dateTime.Year, dateTime.Month, days, 23, 59, 59);
        }
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            var local = PropertyChanged;
            if (local != null)
            {
                local(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
