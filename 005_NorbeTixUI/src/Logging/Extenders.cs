/*
 * Extension methods that push any object onto the SilverLog logging bus, either raw or wrapped as
 * a warning or error entry.
 */
using DecisionsFramework;
using DecisionsFramework.Utilities.Logging;

namespace NorbeTix.UI.Logging
{
    public static class Extenders
    {
        /// <summary>
        /// Sends the object unwrapped, leaving the bus converter attached by SilverLog.Initialize
        /// to turn it into an entry.
        /// </summary>
        public static void Log(this object body)
        {
            SilverLog.LoggingTram.Send(body);
        }

        public static void LogWarning(this object body)
        {
            // An exception keeps its object on the entry; any other non-null value is logged by
            // its ToString, and null sends nothing.
            if (body is System.Exception)
            {
                var e = (System.Exception)body;
                SilverLog.LoggingTram.Send(new LogData(LogSeverity.Warning, string.Empty, e.Message) { Exception = e });
            }
            else if (body != null)
            {
                SilverLog.LoggingTram.Send(new LogData(LogSeverity.Warning, string.Empty, body.ToString()));
            }
        }

        public static void LogFatal(this System.Exception ex)
        {
            // The entry is sent at Error severity.
            SilverLog.LoggingTram.Send(new LogData(LogSeverity.Error, string.Empty, ex.Message) { Exception = ex });
        }
    }
}
