// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the named-value streams an
// IWritable object is saved to and read from, and the hooks around reading.
using System.Collections.Generic;

namespace DecisionsFramework.Design.ConfigurationStorage
{
    public partial interface IWritable
    {
        void Read(ReadStream stream);
        void Save(WriteStream stream);
    }

    /// <summary>Called before an object's values are read.</summary>
    public partial interface IBeforeRead
    {
        void BeforeRead();
    }

    /// <summary>Called after all of an object's values are read.</summary>
    public partial interface IReadComplete
    {
        void ReadComplete();
    }

    public partial class WriteStream
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void Add(string name, object value)
        {
            values[name] = value;
        }

        public IDictionary<string, object> Values
        {
            get { return values; }
        }
    }

    public partial class ReadStream
    {
        private readonly Dictionary<string, object> values;

        public ReadStream(IDictionary<string, object> values)
        {
            this.values = new Dictionary<string, object>(values ?? new Dictionary<string, object>());
        }

        public bool ContainsValue(string name)
        {
            return values.ContainsKey(name);
        }

        /// <summary>The value stored under the name; the type's default when none is.</summary>
        public T GetValue<T>(string name)
        {
            object value;
            return values.TryGetValue(name, out value) ? (T)value : default(T);
        }
    }
}
