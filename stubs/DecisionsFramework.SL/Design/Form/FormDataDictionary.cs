// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the form data handed to a
// form's data consumers: a view over the dictionary it is built on, so values written through it land in
// that dictionary.
using System.Collections;
using System.Collections.Generic;

namespace DecisionsFramework.Design.Form
{
    public partial class FormDataDictionary : IDictionary<string, object>
    {
        private readonly IDictionary<string, object> data;

        public FormDataDictionary(IDictionary<string, object> data)
        {
            this.data = data ?? new Dictionary<string, object>();
        }

        public object this[string key]
        {
            get { object value; return data.TryGetValue(key, out value) ? value : null; }
            set { data[key] = value; }
        }

        public ICollection<string> Keys { get { return data.Keys; } }
        public ICollection<object> Values { get { return data.Values; } }
        public int Count { get { return data.Count; } }
        public bool IsReadOnly { get { return data.IsReadOnly; } }

        public void Add(string key, object value) { data.Add(key, value); }
        public void Add(KeyValuePair<string, object> item) { data.Add(item); }
        public void Clear() { data.Clear(); }
        public bool Contains(KeyValuePair<string, object> item) { return data.Contains(item); }
        public bool ContainsKey(string key) { return data.ContainsKey(key); }
        public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex) { data.CopyTo(array, arrayIndex); }
        public bool Remove(string key) { return data.Remove(key); }
        public bool Remove(KeyValuePair<string, object> item) { return data.Remove(item); }
        public bool TryGetValue(string key, out object value) { return data.TryGetValue(key, out value); }
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() { return data.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return data.GetEnumerator(); }
    }
}
