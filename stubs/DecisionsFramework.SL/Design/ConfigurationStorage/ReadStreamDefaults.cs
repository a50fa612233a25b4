// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the ReadStream reads that
// fall back when a value is missing (older saved data), as the form designer's containers and surfaces call them.
using System;

namespace DecisionsFramework.Design.ConfigurationStorage
{
    public partial class ReadStream
    {
        /// <summary>The value stored under name, or defaultValue when there is none of type T.</summary>
        public T GetValue<T>(string name, T defaultValue)
        {
            object value;
            return values.TryGetValue(name, out value) && value is T ? (T)value : defaultValue;
        }

        /// <summary>The value stored under name when it is of the given type, else null.</summary>
        public object GetValue(string name, Type type)
        {
            object value;
            return values.TryGetValue(name, out value) && value != null && type.IsInstanceOfType(value) ? value : null;
        }
    }
}
