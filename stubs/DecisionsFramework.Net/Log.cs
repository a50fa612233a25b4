// Stand-in for the outside framework's .NET client logger (DecisionsFramework.Log in DecisionsFramework.Net):
// writes each message at or above Log.Level as one line to Log.Output (standard error unless set otherwise).
using System;
using System.IO;

namespace DecisionsFramework
{
    public enum LogLevel { Debug, Info, Warn, Error }

    public class Log
    {
        public static LogLevel Level = LogLevel.Warn;
        public static TextWriter Output = Console.Error;

        private readonly string name;

        public Log(string name) { this.name = name; }

        public void LogDebug(object context, string message) { Write(LogLevel.Debug, null, message); }

        public void LogError(object context, Exception exception, string message) { Write(LogLevel.Error, exception, message); }

        private void Write(LogLevel level, Exception exception, string message)
        {
            if (level < Level)
                return;
            string text = exception == null ? message : message + Environment.NewLine + exception;
            lock (typeof(Log))
            {
                Output.WriteLine("{0} [{1}] {2}", level.ToString().ToUpperInvariant(), name, text);
            }
        }
    }
}
