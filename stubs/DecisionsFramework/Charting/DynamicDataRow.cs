// Stand-in for the outside framework's data row (DecisionsFramework.Design.Flow.CoreSteps.StandardSteps):
// named cells; GetByName returns null for a name the row does not hold.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace DecisionsFramework.Design.Flow.CoreSteps.StandardSteps
{
    public class DynamicDataRow : IEnumerable<KeyValuePair<string, object>>
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void Add(string name, object value)
        {
            values[name] = value;
        }

        public CellValue GetByName(string name)
        {
            object value;
            return values.TryGetValue(name, out value) ? new CellValue(value) : null;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => values.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>One cell's raw value, read as text, number or boolean.</summary>
    public class CellValue
    {
        public CellValue(object rawValue)
        {
            RawValue = rawValue;
        }

        public object RawValue { get; }

        public string TextValue => RawValue?.ToString();

        public decimal NumberValue => RawValue == null ? 0m : Convert.ToDecimal(RawValue, CultureInfo.InvariantCulture);

        public bool IsBoolean => RawValue is bool;

        public bool BooleanValue => RawValue is bool b && b;
    }
}
