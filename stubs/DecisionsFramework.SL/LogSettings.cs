// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the client log settings that part
// 012's log actions change: which severities are written (LoggingLevel) and which logger categories are on. The
// categories are those of the loggers made so far.
using System.Collections.Generic;
using System.Linq;

namespace DecisionsFramework
{
    public partial class Log
    {
        private static readonly HashSet<string> knownCategories = new HashSet<string>();

        private static void RegisterCategory(string category)
        {
            if (category == null) return;
            lock (knownCategories) knownCategories.Add(category);
        }

        /// <summary>The categories of all loggers made so far, sorted.</summary>
        public static string[] GetLoggingCategories()
        {
            lock (knownCategories) return knownCategories.OrderBy(x => x).ToArray();
        }

        public static string[] GetEnabledLoggingCategories()
        {
            string[] disabled = GetDisabledLoggingCategories();
            return GetLoggingCategories().Where(x => !disabled.Contains(x)).ToArray();
        }

        public static void EnableLoggingCategory(string category)
        {
            lock (disabledCategories) disabledCategories.Remove(category);
        }

        public static void EnableAllLoggingCategories()
        {
            lock (disabledCategories) disabledCategories.Clear();
        }

        public static void DisableAllLoggingCategories()
        {
            foreach (string category in GetLoggingCategories())
                DisableLoggingCategory(category);
        }

        public static void EnableLogLevel(LogSeverity level)
        {
            LoggingLevel |= level;
        }

        public static void DisableLogLevel(LogSeverity level)
        {
            LoggingLevel &= ~level;
        }

        public static bool GetDebugEnabled() { return (LoggingLevel & LogSeverity.Debug) != 0; }
        public static bool GetInfoEnabled() { return (LoggingLevel & LogSeverity.Info) != 0; }
        public static bool GetWarnEnabled() { return (LoggingLevel & LogSeverity.Warning) != 0; }
        public static bool GetErrorEnabled() { return (LoggingLevel & LogSeverity.Error) != 0; }
        public static bool GetFatalEnabled() { return (LoggingLevel & LogSeverity.Fatal) != 0; }
    }
}
