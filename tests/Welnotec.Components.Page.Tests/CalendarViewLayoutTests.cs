/*
 * Configures a calendar layout and checks the days, time slots and items it derives. The culture
 * is set to en-US, so weeks start on Sunday, and is restored in finally. The current day is
 * Wednesday, Dec 16, 2026.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using DecisionsFramework.Design.Report.Calendar;
using Welnotec.Components.Page.ReportViewer;
using Welnotec.Components.Page.ReportViewer.Calendar;
using Xunit;

namespace Welnotec.Components.Page.Tests
{
    public class CalendarViewLayoutTests
    {
        /// <summary>The calendar view follows the viewer's settings: offered modes and default view, working days of the week, working-hour slots, and the items of a day.</summary>
        [Fact]
        public void CalendarViewIsBuiltFromTheViewerSettings()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            try
            {
                var layout = new CalendarViewLayout(new CalendarModel { CurrentDay = new DateTime(2026, 12, 16) });
                // Offers Week and Day modes with Week as default, uses 90-minute slots from 9 to
                // 12, and makes Monday and Friday the only working days.
                layout.Configure(new[] { CalendarViewMode.Week, CalendarViewMode.Day }, CalendarViewMode.Week, 90, 9, 12, new[] { DayOfWeek.Monday, DayOfWeek.Friday });

                Assert.Equal(CalendarViewMode.Week, layout.Mode);
                // The week of Dec 16 holds Monday the 14th and Friday the 18th.
                Assert.Equal(new[] { new DateTime(2026, 12, 14), new DateTime(2026, 12, 18) }, layout.Days());
                // 90-minute slots from 9:00 give 9.0 and 10.5; the next slot would start at 12,
                // the end hour.
                Assert.Equal(new[] { 9.0, 10.5 }, layout.TimeSlots().Select(t => t.TotalHours));
                // 11:00 falls in the 10:30 to 12:00 slot, index 1.
                Assert.Equal(1, layout.SlotOf(new DateTime(2026, 12, 14, 11, 0, 0)));
                // In Week mode one step moves a week, so Dec 16 becomes Dec 23.
                layout.Move(1);
                Assert.Equal(new DateTime(2026, 12, 23), layout.Model.CurrentDay);

                var items = new[] { new CalendarItem { Title = "a", StartDate = new DateTime(2026, 12, 22, 23, 0, 0), EndDate = new DateTime(2026, 12, 23, 1, 0, 0) }, new CalendarItem { Title = "b", StartDate = new DateTime(2026, 12, 24) } };
                // Item a runs past midnight into Dec 23, so it counts for that day; b starts on
                // Dec 24 and does not.
                Assert.Equal(new[] { "a" }, layout.ItemsOn(items, layout.Model.CurrentDay).Select(i => i.Title));

                // Nulls for modes, default view and working days; only the slot settings are
                // given.
                layout.Configure(null, null, 30, 8, 18, null);
                layout.Mode = CalendarViewMode.Month;
                DateTime[] month = layout.Days();
                // Six weeks of seven days make 42. Dec 1, 2026 is a Tuesday, so the grid starts on
                // the Sunday before it, Nov 29.
                Assert.Equal(42, month.Length);
                Assert.Equal(new DateTime(2026, 11, 29), month[0]);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
