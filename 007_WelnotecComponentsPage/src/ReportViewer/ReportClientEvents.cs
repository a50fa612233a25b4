using NorbeTix.UI.Core;
using NorbeTix.UI.LocalServices;

namespace Welnotec.Components.Page.ReportViewer
{
    /// <summary>
    /// The server events the report parts (report viewer, matrix) listen to, and the local buses
    /// ClientEventsHandler delivers them on: report refreshes (by folder, by keys or both) and
    /// runtime filter changes on the refresh bus, report definition changes on the report context
    /// bus, filter values changed by another part of the folder on the folder bus. An event id
    /// maps to one bus, so a second part registering them changes nothing; they stay registered
    /// while the client session lives, since every report part shares them.
    /// </summary>
    public static class ReportClientEvents
    {
        public const string REFRESH_REPORT_EVENT_ID = "RefreshReportEventId";
        public const string REPORT_CONTEXT_EVENT_ID = "ReportContextEventId";
        public const string CHANGE_REPORT_VALUES_EVENT_ID = "ChangeReportValuesEventId";

        public static void Register()
        {
            ClientEventsHandler.Register(REFRESH_REPORT_EVENT_ID, KnownNotificationBuses.RefreshReportNotificationBus);
            ClientEventsHandler.Register(REPORT_CONTEXT_EVENT_ID, KnownNotificationBuses.ReportContextNotificationBus);
            ClientEventsHandler.Register(CHANGE_REPORT_VALUES_EVENT_ID, KnownNotificationBuses.FolderNotificationBus);
        }
    }
}
