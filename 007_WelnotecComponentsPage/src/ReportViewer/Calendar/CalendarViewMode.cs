namespace Welnotec.Components.Page.ReportViewer
{
    /// <summary>
    /// The calendar views the report viewer offers; CalendarViewModes lists the allowed ones and
    /// DefaultCalendarViewName names one of them.
    /// </summary>
    public enum CalendarViewMode
    {
        Day,
        Week,
        Month
    }
}
