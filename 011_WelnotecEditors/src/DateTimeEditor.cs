using System;
using DecisionsFramework.Design.Properties;

namespace Welnotec.Editors
{
    /// <summary>
    /// Holder of one date and time, edited through a ReflectionContextProvider in a popup, the way
    /// DateTimeArrayEditor adds and changes one item of its array.
    /// </summary>
    public sealed class DateTimeEditor
    {
        public DateTimeEditor()
        {
            DateTimeValue = DateTime.Now;
        }

        [PropertyClassification(0, "Date and Time", new string[] { "Value" })]
        public DateTime DateTimeValue { get; set; }
    }
}
