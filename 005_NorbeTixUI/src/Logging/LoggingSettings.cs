/*
 * Holds the stored logging preferences: which severities to record and which categories to
 * silence.
 */
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties;


namespace NorbeTix.UI.Logging
{
    [Writable]
    public class LoggingSettings
    {
        [PropertyClassification(0, "Fatal", new[] { "Severity" })]
        [WritableValue]
        public bool LogFatal { get; set; }

        [PropertyClassification(0, "Error", new[] { "Severity" })]
        [WritableValue]
        public bool LogError { get; set; }

        [WritableValue]
        [PropertyClassification(0, "Warn", new[] { "Severity" })]
        public bool LogWarn { get; set; }

        [PropertyClassification(0, "Debug", new[] { "Severity" })]
        [WritableValue]
        public bool LogDebug { get; set; }

        [WritableValue]
        [PropertyClassification(0, "Info", new[] { "Severity" })]
        public bool LogInfo { get; set; }

        /// <summary>
        /// This starts as an empty array rather than null, so readers can enumerate it without a
        /// null check.
        /// </summary>
        [WritableValue]
        [PropertyHidden]
        public string[] DisabledCategories { get; set; }

        /// <summary>
        /// LogDebug and LogInfo keep their default of false, so a fresh object turns on only Fatal,
        /// Error and Warn.
        /// </summary>
        public LoggingSettings()
        {
            LogFatal = true;
            LogError = true;
            LogWarn = true;           
            DisabledCategories = new string[0];            
        }
    }
}
