/*
 * Builds a text report of an exception chain: each exception's message followed by its stack
 * frames, starting with the innermost InnerException and ending with the outer one. Frames are
 * formatted from a StackTrace object, and the exception's own StackTrace text is used whenever
 * that fails.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;

namespace NorbeTix.UI
{
    /// <summary>
    /// Can be used by plugins to extend the 
    /// Exception class for easier debuging and reporting.
    /// </summary>
    public static class ExceptionExtender
    {
        /// <summary>
        /// Generates a stack trace for this exception
        /// </summary>
        /// <param name="ex">Exception for which to generate detail info</param>
        /// <returns>Stack trace text</returns>
        public static string GetExceptionDetails(this Exception ex)
        {
            if (ex == null) return String.Empty;

            StringBuilder builder = new StringBuilder();
            // Pushing from the outer exception down means that popping yields the innermost
            // exception first.
            Stack<Exception> exceptions = new Stack<Exception>();

            Exception current = ex;
            while (current != null)
            {
                exceptions.Push(current);
                current = current.InnerException;
            }

            while (exceptions.Count > 0)
            {
                current = exceptions.Pop();

                builder.AppendLine(current.Message);
                try
                {
                    StackTrace st = new StackTrace(current);
                    StringBuilder stackTraceBuilder = new StringBuilder();
                    if (st != null)
                        foreach (StackFrame stackFrame in st.GetFrames().Reverse())
                        {
                            StringBuilder innerBuilder = new StringBuilder();
                            // Each frame line gives the type's full name, then its short name, the
                            // method, the assembly and the IL offset in hex, e.g. offset 26 prints
                            // 0x1a.
                            innerBuilder.AppendFormat("    at {0}.{1}.{2}, {3} (IL offset: 0x{4})",
                                                      stackFrame.GetMethod().ReflectedType.FullName,
                                                      stackFrame.GetMethod().ReflectedType.Name,
                                                      stackFrame.GetMethod().Name,
                                                      stackFrame.GetMethod().ReflectedType.Assembly.FullName,
                                                      stackFrame.GetILOffset().ToString("x")).AppendLine();
                            // GetFrames was reversed and each line is inserted at the front, so
                            // the text keeps the frames' original order.
                            stackTraceBuilder.Insert(0, innerBuilder.ToString());
                        }
                    builder.Append(stackTraceBuilder.ToString());
                }
                catch
                {
                    // Any exception while building frame lines drops those lines and appends the
                    // exception's StackTrace text instead.
                    builder.Append(current.StackTrace);
                }
            }
            return builder.ToString();
        }
    }
}
