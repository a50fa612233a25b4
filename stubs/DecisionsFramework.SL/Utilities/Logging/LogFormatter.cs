// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): formats a log entry for the
// log viewer's preview.
using System;
using System.Text;

namespace DecisionsFramework.Utilities.Logging
{
    public static partial class LogFormatter
    {
        /// <summary>A multi-line preview: time, level and category, then the message, then the exception text if any.</summary>
        public static string RichFormat(string message, string category, string level, DateTime timeStamp, string exceptionText)
        {
            var text = new StringBuilder();
            text.AppendFormat("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}", timeStamp, level, category).AppendLine();
            text.Append(message);
            if (!string.IsNullOrEmpty(exceptionText))
                text.AppendLine().AppendLine().Append(exceptionText);
            return text.ToString();
        }
    }
}
