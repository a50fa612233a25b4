using System;
using System.Globalization;

namespace Welnotec.Components.Page.ReportViewer.Calendar
{
    /// <summary>
    /// Date rules of the calendar view: the user's date format (first day of the week) and the
    /// month a date falls in.
    /// </summary>
    public static class DateTimeHelper
    {
        public static DateTimeFormatInfo GetCurrentDateFormat()
        {
            return CultureInfo.CurrentCulture.DateTimeFormat;
        }

        /// <summary>
        /// Drops the day and the time of a date: the result is the first day of its month at
        /// midnight, for example 2024-05-17 13:45 gives 2024-05-01 00:00.
        /// </summary>
        public static DateTime DiscardDayTime(DateTime dateTime)
        {
            return new DateTime(dateTime.Year, dateTime.Month, 1, 0, 0, 0, dateTime.Kind);
        }
    }
}
