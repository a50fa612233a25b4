// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): a calendar date without a
// time of day, the value of date-only fields and report columns.
using System;

namespace DecisionsFramework.Data.DataTypes
{
    public class Date
    {
        public Date(DateTime? value)
        {
            Value = value.HasValue ? value.Value.Date : (DateTime?)null;
        }

        public DateTime? Value { get; private set; }

        /// <summary>The date in the current culture's short date pattern; empty without a value.</summary>
        public override string ToString()
        {
            return Value.HasValue ? Value.Value.ToShortDateString() : string.Empty;
        }
    }
}
