// Stand-in for the outside framework's date helpers (DecisionsFramework.Utilities.DateUtilities).
using System;

namespace DecisionsFramework.Utilities
{
    public static class DateUtilities
    {
        /// <summary>Converts a date (UTC, local or unspecified-as-local) into the given time zone; a null zone leaves it as is.</summary>
        public static DateTime ToUserTime(DateTime dateTime, TimeZoneInfo userTimeZone)
        {
            if (userTimeZone == null)
                return dateTime;
            return TimeZoneInfo.ConvertTime(dateTime, userTimeZone);
        }
    }
}
