/*
 * Sets up client-side logging. The static constructor adds debug-output, in-memory and, when
 * isolated storage allows it, rolling-file writers to the framework's Log, and it creates the
 * "logging" bus. Initialize must then run to attach the object-to-LogData converter to that bus
 * and to apply the stored levels and disabled categories. Entries in the shared in-memory list can
 * be read back as a snapshot or as report rows for a viewer. The file logs can be read back as one
 * combined text, and SaveSettings writes the current level flags and disabled categories back to
 * local settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO.IsolatedStorage;
using System.IO;
using DecisionsFramework;
using NorbeTix.UI.LocalServices;
using DecisionsFramework.Utilities.Logging;
using DecisionsFramework.Utilities.Messaging;
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.Design.Report;


namespace NorbeTix.UI.Logging
{
    public static class SilverLog
    {
        private const string LOGS_PATH = @"";
        private const string LOGS_BASE_FILE_NAME = ".csv";

        /// <summary>
        /// This list is shared by SilverArrayLogWriter, ClearSessionLogs and LogRead, and each of
        /// them locks on the list itself. The value 2000 is only the starting capacity; the list
        /// keeps growing as entries are added.
        /// </summary>
        public static List<LogData> entriesList = new List<LogData>(2000);


        /// <summary>
        /// Initialize sets this flag so that the converter is attached only once across repeated
        /// calls.
        /// </summary>
        static bool initialized = false;
        static SilverLog()
        {
            //Setup writers:
            Log.AddWriter(new OutputDebugLogWriter());
            Log.AddWriter(new SilverLogWriter());
            Log.AddWriter(new SilverArrayLogWriter());


            // If isolated storage is disabled or refuses the store, fileLogWriter stays null, and
            // ReadPersistentLog then returns an empty string.
            if (IsolatedStorageFile.IsEnabled)
            {
                try
                {
                    // Per the inline notes, a file rolls over at 102400 bytes and at most five
                    // files are kept.
                    fileLogWriter =
                        new ToStringRollingWriter(IsolatedStorageFile.GetUserStoreForAssembly(),
                            LOGS_PATH,
                            LOGS_BASE_FILE_NAME,
                            102400, //Max size 100k
                            5, //Max Count
                            10);
                    Log.AddWriter(fileLogWriter);
                }
                catch(IsolatedStorageException)
                {

                }
            }

            // The bus is created here, before any caller can reach LoggingTram. It has no
            // converter until Initialize runs.
            tram = NotificationBusRepository.Create("logging");
            // This is the baseline level. LoadSettings can only add flags to it and never clears
            // them.
            Log.LoggingLevel = LogSeverity.Error | LogSeverity.Fatal;
        }

        /// <summary>
        /// Drops the entries logged in this session from memory (the log viewer shows none until new ones come).
        /// </summary>
        public static void ClearSessionLogs()
        {
            lock (entriesList)
            {
                entriesList.Clear();
            }
        }

        public static string ReadPersistentLog()
        {
            if (fileLogWriter == null)
                return string.Empty;

            var result = new StringBuilder();
            var store = IsolatedStorageFile.GetUserStoreForAssembly();
            // The pattern matches every file whose name ends with the base name, so it covers the
            // rolled files as well as the current one.
            var files = store.GetFileNames(Path.Combine(LOGS_PATH, "*" + LOGS_BASE_FILE_NAME));
            foreach (var file in files)
            {
                string content;
                // FileShare.ReadWrite lets this read go ahead while the rolling writer may still
                // hold the file open for writing.
                using (var reader = new StreamReader(store.OpenFile(Path.Combine(LOGS_PATH, file), FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                {
                    content = reader.ReadToEnd();

                    // Each file is framed by a banner with its name, so the files can be told
                    // apart in the combined text.
                    result.AppendLine("********************************************");
                    result.AppendLine("File : " + file);
                    result.AppendLine("********************************************");
                    result.Append(content);
                    result.AppendLine();
                }
            }

            return result.ToString();
        }

        private static ToStringRollingWriter fileLogWriter;

        private static INotificationBus tram;
        public static INotificationBus LoggingTram
        {
            get
            {
                return tram;
            }
        }

        public static void Initialize()
        {
            if (initialized)
                return;
            initialized = true;

            // From here on, objects sent on the bus pass through LogDataSink before they reach
            // subscribers.
            tram.AddConverter<object, LogData>(LogDataSink);
            //load the log level
            LoadSettings();
        }

        public static void LoadSettings()
        {
            // A null result, meaning nothing has been saved, leaves the levels from the static
            // constructor untouched.
            LoggingSettings loggingSettings = LocalServicesHelper.LocalSettingsService.LoadSettings<LoggingSettings>();
            if (loggingSettings != null)
            {
                // Flags are only ORed in. For example, with LogFatal and LogError false and
                // LogDebug true, the level becomes Error|Fatal|Debug, because the baseline bits
                // are never cleared.
                if (loggingSettings.LogFatal)
                    Log.LoggingLevel = Log.LoggingLevel | LogSeverity.Fatal;
                if (loggingSettings.LogError)
                    Log.LoggingLevel = Log.LoggingLevel | LogSeverity.Error;
                if (loggingSettings.LogWarn)
                    Log.LoggingLevel = Log.LoggingLevel | LogSeverity.Warning;
                if (loggingSettings.LogInfo)
                    Log.LoggingLevel = Log.LoggingLevel | LogSeverity.Info;
                if (loggingSettings.LogDebug)
                    Log.LoggingLevel = Log.LoggingLevel | LogSeverity.Debug;

                // Disabled categories are applied after the levels, and a null array is treated as
                // empty.
                foreach (var disabledCategory in loggingSettings.DisabledCategories ?? new string[0])
                {
                    Log.DisableLoggingCategory(disabledCategory);
                }
            }
        }

        public static void SaveSettings()
        {
            // Starting from the stored object keeps its other saved values. When nothing is
            // stored, a default object is used instead.
            LoggingSettings loggingSettings = LocalServicesHelper.LocalSettingsService.LoadSettings<LoggingSettings>() ?? new LoggingSettings();
            if (loggingSettings != null)
            {
                // Each flag is true only when its bit is set in the current level. For example, a
                // level of Error|Fatal gives LogFatal and LogError true and the other three false.
                loggingSettings.LogFatal = (Log.LoggingLevel & LogSeverity.Fatal) == LogSeverity.Fatal ? true : false;
                loggingSettings.LogError = (Log.LoggingLevel & LogSeverity.Error) == LogSeverity.Error ? true : false;
                loggingSettings.LogWarn = (Log.LoggingLevel & LogSeverity.Warning) == LogSeverity.Warning ? true : false;
                loggingSettings.LogInfo = (Log.LoggingLevel & LogSeverity.Info) == LogSeverity.Info ? true : false;
                loggingSettings.LogDebug = (Log.LoggingLevel & LogSeverity.Debug) == LogSeverity.Debug ? true : false;
                loggingSettings.DisabledCategories = Log.GetDisabledLoggingCategories() ?? new string[0];
                LocalServicesHelper.LocalSettingsService.SaveSettings(loggingSettings);
            }
        }

        

        /// <summary>
        /// This converter is attached in Initialize. A ready LogData passes through unchanged. An
        /// exception becomes an Error entry that carries the exception and its message. Anything
        /// else becomes a Debug entry formatted from "{0}" with the object as its argument.
        /// </summary>
        private static LogData LogDataSink(object input)
        {
            if (input is LogData)
                return (LogData)input;
            if (input is Exception)
            {
                return new LogData(LogSeverity.Error, string.Empty, ((Exception)input).Message)
                {
                    Exception = (Exception)input
                };
            }
            return new LogData(LogSeverity.Debug, string.Empty, "{0}", input);
        }
        public static Log CreateLog(string name)
        {
            return new Log(name);
        }

        public static Log CreateLog(Type type)
        {
            return new Log(type);
        }

        /// <summary>
        /// The list is copied under its lock, so callers can enumerate the result while writers
        /// keep adding entries.
        /// </summary>
        public static LogData[] LogRead()
        {
            lock (entriesList)
            {
                return entriesList.ToArray();
            }
        }

        /// <summary>
        /// Builds a report of every in-memory entry, with four columns and one row per entry. The
        /// DataPair names in each row match the column FieldNames, which is how each value lands in
        /// its column.
        /// </summary>
        public static ResultData LogOutputRead()
        {
            var data = LogRead();
            var result = new ResultData();
            var rows = new List<ReportRow>();

            var category = new ReportColumnInfo()
            {
                Title = "Category",
                FieldName = "Category",
                AllowSort = true,
                AllowGroup = true,
                FullTypeName = typeof(String).FullName,
                IsVisible = true,
                Width = 150,
                SortingOrder = DecisionsFramework.Design.Report.SortOrder.None,
                Alignment = DecisionsFramework.Design.Report.TextAlignment.DefaultAlignment
            };
            var level = new ReportColumnInfo()
            {
                Title = "Level",
                FieldName = "Level",
                AllowSort = true,
                AllowGroup = true,
                FullTypeName = typeof(String).FullName,
                IsVisible = true,
                Width = 85,
                SortingOrder = SortOrder.None,
                Alignment = TextAlignment.DefaultAlignment
            };
            // Date is the only column with a preset sort, and it sorts descending.
            var date = new ReportColumnInfo()
            {
                Title = "Date Time",
                FieldName = "Date Time",
                AllowSort = true,
                AllowGroup = true,
                FullTypeName = typeof(DateTime).FullName,
                IsVisible = true,
                Width = 135,
                SortingOrder = SortOrder.Descending,
                Alignment = TextAlignment.DefaultAlignment
            };
            // The message column takes unbounded width and can be neither sorted nor grouped.
            var message = new ReportColumnInfo()
            {
                Title = "Message",
                FieldName = "Message",
                AllowSort = false,
                AllowGroup = false,
                FullTypeName = typeof(String).FullName,
                IsVisible = true,
                Width = Double.PositiveInfinity,
                SortingOrder = SortOrder.None,
                Alignment = TextAlignment.DefaultAlignment
            };

            result.Columns =
                new ReportColumnInfo[]
                {
                    category,
                    level,
                    date,
                    message
                };

            foreach (LogData entry in data)
            {
                var row = new ReportRow();
                var categoryP = new DataPair();
                categoryP.Name = "Category";
                categoryP.OutputValue = entry.Category;
                var levelP = new DataPair();
                levelP.Name = "Level";
                // Enum.GetName returns the member with exactly this value. A level with no exactly
                // matching named value gives null.
                levelP.OutputValue = Enum.GetName(typeof(LogSeverity), entry.Level);
                var dateP = new DataPair();
                dateP.Name = "Date Time";
                dateP.OutputValue = entry.TimeStamp;
                var messageP = new DataPair();
                messageP.Name = "Message";
                messageP.OutputValue = entry.Message;

                row.Data = new DataPair[] { categoryP, levelP, dateP, messageP };
                // The empty array means log rows offer no entity actions.
                row.EntityActions = new EntityReportAction[] { };
                // When an exception is present, its full text goes only into the preview text and
                // not into the row's columns.
                row.PreviewText = LogFormatter.RichFormat(entry.Message,
                    entry.Category,
                    entry.Level.ToString(),
                    entry.TimeStamp,
                    entry.Exception != null ? entry.Exception.ToString() : null);
                rows.Add(row);
            }
            result.Rows = rows.ToArray();
            return result;
        }

        
    }

    internal sealed class SilverLogWriter : ILogWriter
    {
        public void Write(LogData obj)
        {
            
        }
     }

    internal sealed class OutputDebugLogWriter : ILogWriter
    {
        public void Write(LogData obj)
        {
            // Debug.WriteLine does nothing in builds compiled without the DEBUG symbol.
            System.Diagnostics.Debug.WriteLine(obj.FormatForDebug());
        }
    }

    internal sealed class SilverArrayLogWriter : ILogWriter
    {
        /// <summary>
        /// This writer feeds the in-memory list that LogRead and LogOutputRead show, and it takes
        /// the same lock they do.
        /// </summary>
        public void Write(LogData obj)
        {
            lock (SilverLog.entriesList)
            {
                SilverLog.entriesList.Add(obj);
            }
        }
    }

    /// <summary>
    /// Writes one line per entry to a single isolated-storage file and can read the whole file
    /// back.
    /// </summary>
    internal sealed class ToStringWriter : ILogWriter
    {
        StreamWriter streamWriter = null;
        StreamReader streamReader = null;
        string filePath;
        IsolatedStorageFile isolatedStorage;

        public ToStringWriter(IsolatedStorageFile isolatedStorage, string filePath)
        {
            this.isolatedStorage = isolatedStorage;
            this.filePath = filePath; 
            Open();
        }

        private void Open()
        {
            // With a null path or a null store, no stream is opened.
            if (filePath != null && isolatedStorage != null)
            {
                // An existing file is appended to; otherwise a new one is created.
                // FileShare.ReadWrite lets Read open the same file while this stream stays open.
                if (isolatedStorage.FileExists(filePath))
                    streamWriter = new StreamWriter(isolatedStorage.OpenFile(filePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite));
                else
                    streamWriter = new StreamWriter(isolatedStorage.OpenFile(filePath, FileMode.CreateNew, FileAccess.Write, FileShare.ReadWrite));
                // Buffering is left on, but Write flushes after every line anyway.
                streamWriter.AutoFlush = false;
            }
        }

        /// <summary>
        /// The lock is static, so every instance shares it, and their writes and reads never
        /// overlap.
        /// </summary>
        private static object lockObject = new object();

        /// <summary>
        /// Nothing is written once the application no longer runs in its page (it is shutting
        /// down), so those entries are dropped and not queued.
        /// </summary>
        public void Write(LogData obj)
        {
            if(!LocalServicesHelper.IsApplicationConnected)
                return;

            lock (lockObject)
            {
                streamWriter.WriteLine(obj.ToString());
                // Flushing after each line keeps the file current for Read, at the cost of one
                // write per entry.
                streamWriter.Flush();
            }
        }

        private void Close()
        {
            if (streamWriter != null)
            {
                streamWriter.Flush();
                streamWriter.Close();
                streamWriter = null;
            }
        }

        public string Read()
        {
            lock (lockObject)
            {
                // Read opens its own stream under the shared lock, so it never sees a line that
                // this class's Write has only half written.
                using (FileStream fileStream = isolatedStorage.OpenFile(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    streamReader = new StreamReader(fileStream);
                    return streamReader.ReadToEnd();
                }
            }
        }

        public void Dispose()
        {
            // Close flushes any buffered text before closing the stream.
            Close();
        }
    }
}
