// Stand-in for the outside framework's logger (DecisionsFramework.Log): writes each message at or above
// Log.Level as one line to Log.Output (standard error unless set otherwise).
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace DecisionsFramework
{
    public enum LogLevel { Debug, Info, Warn, Error }

    public class Log
    {
        public static LogLevel Level = LogLevel.Warn;
        public static TextWriter Output = Console.Error;

        private readonly string name;

        public Log(string name) { this.name = name; }
        public Log(Type type) : this(type.FullName) { }

        public bool IsDebugEnabled { get { return Level <= LogLevel.Debug; } }
        public bool IsInfoEnabled { get { return Level <= LogLevel.Info; } }
        public bool IsWarnEnabled { get { return Level <= LogLevel.Warn; } }
        public bool IsErrorEnabled { get { return Level <= LogLevel.Error; } }

        public void LogDebug(object context, string message, params object[] args) { Write(LogLevel.Debug, null, message, args); }
        public void LogDebug(string message) { Write(LogLevel.Debug, null, message, null); }
        // Chosen over the context form for two arguments; a null format (a call as LogDebug(null, "text")) logs the text.
        [OverloadResolutionPriority(1)]
        public void LogDebug(string format, object arg0)
        {
            if (format == null) Write(LogLevel.Debug, null, Convert.ToString(arg0), null);
            else Write(LogLevel.Debug, null, format, new object[] { arg0 });
        }

        public void LogInfo(object context, string message, params object[] args) { Write(LogLevel.Info, null, message, args); }

        public void LogWarn(object context, string message, params object[] args) { Write(LogLevel.Warn, null, message, args); }
        public void LogWarn(string message) { Write(LogLevel.Warn, null, message, null); }

        public void LogError(object context, string message, params object[] args) { Write(LogLevel.Error, null, message, args); }
        public void LogError(object context, Exception exception) { Write(LogLevel.Error, exception, null, null); }
        public void LogError(object context, Exception exception, string message, params object[] args) { Write(LogLevel.Error, exception, message, args); }

        public void LogException(object context, Exception exception) { Write(LogLevel.Error, exception, null, null); }

        private void Write(LogLevel level, Exception exception, string message, object[] args)
        {
            if (level < Level)
                return;
            string text = (args != null && args.Length > 0 && message != null) ? string.Format(message, args) : message;
            if (exception != null)
                text = string.IsNullOrEmpty(text) ? exception.ToString() : text + Environment.NewLine + exception;
            lock (typeof(Log))
            {
                Output.WriteLine("{0} [{1}] {2}", level.ToString().ToUpperInvariant(), name, text);
            }
        }
    }
}

namespace System.Runtime.CompilerServices
{
    // Compiler attribute absent from .NET Framework 4.8; declared here so Log's overloads can be ranked.
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    internal sealed class OverloadResolutionPriorityAttribute : Attribute
    {
        public OverloadResolutionPriorityAttribute(int priority) { Priority = priority; }
        public int Priority { get; }
    }
}
