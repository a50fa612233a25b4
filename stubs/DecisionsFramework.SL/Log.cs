// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the framework's logger.
// Entries at or above the enabled severities, in categories not switched off, go to every added writer.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DecisionsFramework
{
    /// <summary>What the client-events channel reports: a wake-up call or a heartbeat.</summary>
    public enum CommunicationEvent
    {
        Wakeup,
        Heartbeat
    }

    [Flags]
    public enum LogSeverity
    {
        Undefined = 0,
        Debug = 1,
        Info = 2,
        Warning = 4,
        Warn = Warning,
        Error = 8,
        Fatal = 16,
        All = Debug | Info | Warning | Error | Fatal
    }

    public partial interface ILogWriter
    {
        void Write(LogData obj);
    }

    /// <summary>One log entry.</summary>
    public partial class LogData
    {
        /// <summary>An entry whose message is <paramref name="format"/> filled with <paramref name="args"/>.</summary>
        public LogData(LogSeverity level, string category, string format, params object[] args)
            : this(level, category, args == null || args.Length == 0 || format == null ? format : string.Format(format, args))
        {
        }

        public LogData(LogSeverity level, string category, string message)
        {
            Level = level;
            Category = category;
            Message = message;
            TimeStamp = DateTime.Now;
        }

        public LogSeverity Level { get; set; }
        public string Category { get; set; }
        public string Message { get; set; }
        public Exception Exception { get; set; }
        public DateTime TimeStamp { get; set; }

        public string FormatForDebug()
        {
            string text = string.Format("{0:HH:mm:ss.fff} [{1}] {2}: {3}", TimeStamp, Level, Category, Message);
            return Exception == null ? text : text + Environment.NewLine + Exception;
        }
    }

    public partial class Log
    {
        private static readonly List<ILogWriter> writers = new List<ILogWriter>();
        private static readonly HashSet<string> disabledCategories = new HashSet<string>();

        public Log(string category)
        {
            Category = category;
            RegisterCategory(category);
        }

        public Log(Type type)
            : this(type == null ? null : type.Name)
        {
        }

        public string Category { get; private set; }

        /// <summary>The severities that are written; a combination of LogSeverity flags.</summary>
        public static LogSeverity LoggingLevel { get; set; } = LogSeverity.Error | LogSeverity.Fatal;

        public static void AddWriter(ILogWriter writer)
        {
            lock (writers) writers.Add(writer);
        }

        public static void DisableLoggingCategory(string category)
        {
            lock (disabledCategories) disabledCategories.Add(category);
        }

        public static string[] GetDisabledLoggingCategories()
        {
            lock (disabledCategories) return disabledCategories.ToArray();
        }

        public bool IsDebugEnabled { get { return IsEnabled(LogSeverity.Debug); } }
        public bool IsErrorEnabled { get { return IsEnabled(LogSeverity.Error); } }

        public void LogDebug(object source, string message, params object[] args)
        {
            Write(LogSeverity.Debug, null, message, args);
        }

        public void LogInfo(object source, string message, params object[] args)
        {
            Write(LogSeverity.Info, null, message, args);
        }

        public void LogError(object source, Exception ex, string message, params object[] args)
        {
            Write(LogSeverity.Error, ex, message, args);
        }

        public void LogError(object source, string message, params object[] args)
        {
            Write(LogSeverity.Error, null, message, args);
        }

        public void LogError(object source, Exception ex)
        {
            Write(LogSeverity.Error, ex, ex == null ? null : ex.Message, null);
        }

        public void LogException(object source, Exception ex, string message)
        {
            Write(LogSeverity.Error, ex, message, null);
        }

        public void LogException(object source, Exception ex)
        {
            Write(LogSeverity.Error, ex, ex == null ? null : ex.Message, null);
        }

        private bool IsEnabled(LogSeverity severity)
        {
            if ((LoggingLevel & severity) != severity) return false;
            lock (disabledCategories) return Category == null || !disabledCategories.Contains(Category);
        }

        private void Write(LogSeverity severity, Exception ex, string message, object[] args)
        {
            if (!IsEnabled(severity)) return;
            string text = args != null && args.Length > 0 && message != null ? string.Format(message, args) : message;
            LogData data = new LogData(severity, Category, text) { Exception = ex };
            ILogWriter[] current;
            lock (writers) current = writers.ToArray();
            foreach (ILogWriter writer in current)
                writer.Write(data);
        }
    }
}
