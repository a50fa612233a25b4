using System;
using System.Collections.Generic;
using System.Linq;
using DecisionsFramework.Design.Report.Calendar;

namespace Welnotec.Components.Page.ReportViewer.Calendar
{
    /// <summary>
    /// What the report viewer's calendar view shows from its settings: the view modes offered and
    /// the current one (a month when nothing is set), the days of the current day, week (working
    /// days only) or month, the time slots of the working hours, and the report's items on a day
    /// and in a slot. Moving goes a day, a week or a month at a time from the model's CurrentDay.
    /// </summary>
    public class CalendarViewLayout
    {
        private static readonly CalendarViewMode[] allModes = { CalendarViewMode.Month, CalendarViewMode.Week, CalendarViewMode.Day };
        private CalendarViewMode? mode;

        public CalendarViewLayout(CalendarModel model)
        {
            Model = model;
            Modes = allModes;
            TimeInterval = 30;
            StartHour = 8;
            EndHour = 18;
        }

        public CalendarModel Model { get; private set; }

        public CalendarViewMode[] Modes { get; private set; }

        /// <summary>
        /// The mode picked, else the first offered.
        /// </summary>
        public CalendarViewMode Mode
        {
            get { return mode ?? Modes[0]; }
            set { mode = value; }
        }

        public int TimeInterval { get; private set; }

        public int StartHour { get; private set; }

        public int EndHour { get; private set; }

        public DayOfWeek[] WorkingDays { get; private set; }

        /// <summary>
        /// Takes the viewer's settings: the modes offered (all when none is set); the mode picked
        /// stays when still offered, else the default view is shown.
        /// </summary>
        public void Configure(CalendarViewMode[] modes, CalendarViewMode? defaultMode, int timeInterval, int startHour, int endHour, DayOfWeek[] workingDays)
        {
            Modes = modes == null || modes.Length == 0 ? allModes : modes;
            if (mode == null || !Modes.Contains(mode.Value))
                mode = defaultMode;
            TimeInterval = timeInterval;
            StartHour = startHour;
            EndHour = endHour;
            WorkingDays = workingDays;
        }

        /// <summary>
        /// Day: the current day. Week: the working days (all days when none is set) of its week,
        /// starting on the culture's first day of the week. Month: six whole weeks from the one
        /// holding the first of the month.
        /// </summary>
        public DateTime[] Days()
        {
            DateTime day = Model.CurrentDay.Date;
            switch (Mode)
            {
                case CalendarViewMode.Day:
                    return new[] { day };
                case CalendarViewMode.Week:
                    DateTime first = day.AddDays(-(((int)day.DayOfWeek - (int)DateTimeHelper.GetCurrentDateFormat().FirstDayOfWeek + 7) % 7));
                    return Enumerable.Range(0, 7).Select(n => first.AddDays(n))
                        .Where(d => WorkingDays == null || WorkingDays.Length == 0 || WorkingDays.Contains(d.DayOfWeek)).ToArray();
                default:
                    DateTime firstOfMonth = Model.FirstDateOfMonth();
                    DateTime start = firstOfMonth.AddDays(-Model.PreviousMonthDays(firstOfMonth));
                    return Enumerable.Range(0, 42).Select(n => start.AddDays(n)).ToArray();
            }
        }

        /// <summary>
        /// The starts of the time slots of the Day and Week views, TimeInterval minutes apart (an
        /// hour when not above zero), from StartHour to EndHour (the day's end when not after it).
        /// </summary>
        public TimeSpan[] TimeSlots()
        {
            int interval = TimeInterval > 0 ? TimeInterval : 60;
            int end = (EndHour > StartHour ? EndHour : 24) * 60;
            List<TimeSpan> slots = new List<TimeSpan>();
            for (int minute = StartHour * 60; minute < end; minute += interval)
                slots.Add(TimeSpan.FromMinutes(minute));
            return slots.ToArray();
        }

        /// <summary>
        /// The slot a time of day falls in; times before the first slot go in it, times after the
        /// last in the last.
        /// </summary>
        public int SlotOf(DateTime time)
        {
            TimeSpan[] slots = TimeSlots();
            int slot = 0;
            while (slot + 1 < slots.Length && slots[slot + 1] <= time.TimeOfDay)
                slot++;
            return slot;
        }

        /// <summary>
        /// The items that take place on the day (an item ending before it starts takes its start
        /// day).
        /// </summary>
        public CalendarItem[] ItemsOn(IEnumerable<CalendarItem> items, DateTime day)
        {
            DateTime start = day.Date, end = start.AddDays(1);
            return (items ?? Enumerable.Empty<CalendarItem>())
                .Where(i => i.StartDate < end && (i.EndDate > i.StartDate ? i.EndDate : i.StartDate) >= start)
                .OrderBy(i => i.StartDate).ToArray();
        }

        /// <summary>
        /// Moves the current day by steps days, weeks or months, as the mode shows.
        /// </summary>
        public void Move(int steps)
        {
            DateTime day = Model.CurrentDay;
            Model.CurrentDay = Mode == CalendarViewMode.Day ? day.AddDays(steps) : Mode == CalendarViewMode.Week ? day.AddDays(7 * steps) : day.AddMonths(steps);
        }

        public string Title()
        {
            DateTime[] days = Days();
            if (Mode == CalendarViewMode.Day)
                return days[0].ToLongDateString();
            if (Mode == CalendarViewMode.Week)
                return days.Length == 0 ? string.Empty : string.Format("{0:d} - {1:d}", days.First(), days.Last());
            return Model.CurrentDay.ToString("MMMM yyyy");
        }
    }
}
