/*
 * Carries the selected day before and after a change; either may be null when no day was selected
 * on that side.
 */
using System;


namespace Welnotec.Components.Page.ReportViewer.Calendar
{
    public class DayChangedEventArgs : EventArgs
    {
        public DayChangedEventArgs()
        {
        }

        public DayChangedEventArgs(DateTime? oldDay, DateTime? newDay)
        {
            this.OldDay = oldDay;
            this.NewDay = newDay;
        }

        public DateTime? OldDay
        {
            get;
            set;
        }

        public DateTime? NewDay
        {
            get;
            set;
        }
    }
}
