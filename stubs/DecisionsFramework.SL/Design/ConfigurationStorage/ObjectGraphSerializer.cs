// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the object graph serializer
// that saves designer objects (forms, components, settings) to bytes and reads them back. An object's values
// are its [WritableValue] properties plus what its IWritable.Save writes; IBeforeWrite, IBeforeRead and
// IReadComplete are called around writing and reading. Simple values are kept as invariant strings; an object
// met twice in the graph is written once and read back as the same instance. A plain value class without
// [WritableValue] keeps its public read/write properties; dictionaries keep their entries.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Utilities;

namespace DecisionsFramework.Design.ConfigurationStorage
{
    public static class ObjectGraphSerializer
    {
        private const byte NullTag = 0, StringTag = 1, SimpleTag = 2, ArrayTag = 3, ObjectTag = 4, ListTag = 5, RefTag = 6, DictionaryTag = 7, BytesTag = 8;

        public static byte[] Serialize(object graph)
        {
            using (var memory = new MemoryStream())
            {
                using (var writer = new BinaryWriter(memory, Encoding.UTF8))
                    WriteValue(writer, graph, new System.Runtime.Serialization.ObjectIDGenerator());
                return memory.ToArray();
            }
        }

        public static object Deserialize(byte[] data)
        {
            return Deserialize<object>(data, null);
        }

        public static T Deserialize<T>(byte[] data)
        {
            return Deserialize<T>(data, default(T));
        }

        /// <summary>
        /// Reads the graph; when an instance is given, the top object's values are read into it.
        /// </summary>
        public static T Deserialize<T>(byte[] data, T instance)
        {
            if (data == null || data.Length == 0)
                return instance;

            var completed = new List<IReadComplete>();
            object result;
            using (var reader = new BinaryReader(new MemoryStream(data), Encoding.UTF8))
                result = ReadValue(reader, instance, completed, new List<object>());

            // Children are read before their parents, so each object's parts are complete first.
            foreach (var item in completed)
                item.ReadComplete();
            return (T)result;
        }

        public static T Clone<T>(T graph)
        {
            return Deserialize<T>(Serialize(graph));
        }

        private static bool IsSimple(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(decimal) || type == typeof(Guid) || type == typeof(DateTime) || type == typeof(TimeSpan))
                return true;
            if (!type.IsValueType)
                return false;
            TypeConverter converter = TypeDescriptor.GetConverter(type);
            return converter.CanConvertTo(typeof(string)) && converter.CanConvertFrom(typeof(string));
        }

        /// <summary>
        /// The [WritableValue] properties; a plain value class with none (not an element) keeps its
        /// public read/write properties. Base classes' values come first (a derived setter may read them).
        /// </summary>
        private static IEnumerable<PropertyInfo> WritableProperties(Type type)
        {
            PropertyInfo[] readable = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0).ToArray();
            PropertyInfo[] marked = readable.Where(p => p.IsDefined(typeof(WritableValueAttribute), true)).ToArray();
            if (marked.Length == 0 && !typeof(System.Windows.DependencyObject).IsAssignableFrom(type))
                marked = readable.Where(p => p.GetSetMethod() != null).ToArray();
            return marked.OrderBy(p => Depth(p.DeclaringType));
        }

        private static int Depth(Type type)
        {
            int depth = 0;
            for (; type != null; type = type.BaseType)
                depth++;
            return depth;
        }

        private static void WriteValue(BinaryWriter writer, object value, System.Runtime.Serialization.ObjectIDGenerator written)
        {
            if (value == null)
            {
                writer.Write(NullTag);
                return;
            }

            Type type = value.GetType();
            if (value is string)
            {
                writer.Write(StringTag);
                writer.Write((string)value);
            }
            else if (IsSimple(type))
            {
                writer.Write(SimpleTag);
                writer.Write(type.AssemblyQualifiedName);
                writer.Write(ToInvariantString(value));
            }
            else if (value is byte[])
            {
                writer.Write(BytesTag);
                writer.Write(((byte[])value).Length);
                writer.Write((byte[])value);
            }
            else if (type.IsArray)
            {
                Array array = (Array)value;
                writer.Write(ArrayTag);
                writer.Write(type.GetElementType().AssemblyQualifiedName);
                writer.Write(array.Length);
                foreach (object item in array)
                    WriteValue(writer, item, written);
            }
            else if (value is IDictionary)
            {
                IDictionary dictionary = (IDictionary)value;
                writer.Write(DictionaryTag);
                writer.Write(type.AssemblyQualifiedName);
                writer.Write(dictionary.Count);
                foreach (DictionaryEntry entry in dictionary)
                {
                    WriteValue(writer, entry.Key, written);
                    WriteValue(writer, entry.Value, written);
                }
            }
            else if (value is IList)
            {
                IList list = (IList)value;
                writer.Write(ListTag);
                writer.Write(type.AssemblyQualifiedName);
                writer.Write(list.Count);
                foreach (object item in list)
                    WriteValue(writer, item, written);
            }
            else
            {
                // An object met again in the graph is written as a reference to its first writing.
                bool first;
                long id = written.GetId(value, out first);
                if (!first)
                {
                    writer.Write(RefTag);
                    writer.Write(id);
                    return;
                }
                if (value is IBeforeWrite)
                    ((IBeforeWrite)value).BeforeWrite();

                var values = new Dictionary<string, object>();
                foreach (PropertyInfo property in WritableProperties(type))
                    values[property.Name] = property.GetValue(value, null);
                if (value is IWritable)
                {
                    var stream = new WriteStream();
                    ((IWritable)value).Save(stream);
                    foreach (var pair in stream.Values)
                        values[pair.Key] = pair.Value;
                }

                writer.Write(ObjectTag);
                writer.Write(type.AssemblyQualifiedName);
                writer.Write(values.Count);
                foreach (var pair in values)
                {
                    writer.Write(pair.Key);
                    WriteValue(writer, pair.Value, written);
                }
            }
        }

        private static object ReadValue(BinaryReader reader, object instance, List<IReadComplete> completed, List<object> read)
        {
            byte tag = reader.ReadByte();
            switch (tag)
            {
                case NullTag:
                    return null;
                case StringTag:
                    return reader.ReadString();
                case SimpleTag:
                {
                    Type type = FindType(reader.ReadString());
                    return FromInvariantString(type, reader.ReadString());
                }
                case ArrayTag:
                {
                    Type elementType = FindType(reader.ReadString());
                    Array array = Array.CreateInstance(elementType, reader.ReadInt32());
                    for (int i = 0; i < array.Length; i++)
                        array.SetValue(ConvertTo(ReadValue(reader, null, completed, read), elementType), i);
                    return array;
                }
                case ListTag:
                {
                    IList list = (IList)Activator.CreateInstance(FindType(reader.ReadString()), true);
                    int count = reader.ReadInt32();
                    for (int i = 0; i < count; i++)
                        list.Add(ReadValue(reader, null, completed, read));
                    return list;
                }
                case BytesTag:
                    return reader.ReadBytes(reader.ReadInt32());
                case DictionaryTag:
                {
                    IDictionary dictionary = (IDictionary)Activator.CreateInstance(FindType(reader.ReadString()), true);
                    int count = reader.ReadInt32();
                    for (int i = 0; i < count; i++)
                    {
                        object key = ReadValue(reader, null, completed, read);
                        dictionary[key] = ReadValue(reader, null, completed, read);
                    }
                    return dictionary;
                }
                case ObjectTag:
                    return ReadObject(reader, instance, completed, read);
                case RefTag:
                    return read[(int)reader.ReadInt64() - 1];
                default:
                    throw new InvalidDataException("Unknown value tag " + tag + " in serialized object graph.");
            }
        }

        private static object ReadObject(BinaryReader reader, object instance, List<IReadComplete> completed, List<object> read)
        {
            Type type = FindType(reader.ReadString());
            object result = instance ?? Activator.CreateInstance(type, true);
            // Objects are numbered from 1 in the order they are first met, as when written.
            read.Add(result);

            if (result is IBeforeRead)
                ((IBeforeRead)result).BeforeRead();

            int count = reader.ReadInt32();
            var values = new Dictionary<string, object>();
            for (int i = 0; i < count; i++)
            {
                string name = reader.ReadString();
                values[name] = ReadValue(reader, null, completed, read);
            }

            PropertyInfo[] properties = WritableProperties(result.GetType()).ToArray();
            foreach (PropertyInfo property in properties)
            {
                object value;
                if (property.CanWrite && values.TryGetValue(property.Name, out value))
                    property.SetValue(result, ConvertTo(value, property.PropertyType), null);
            }
            // Read is given what Save wrote and the properties that hold a value (a property's
            // null is no stored value).
            if (result is IWritable)
                ((IWritable)result).Read(new ReadStream(values.Where(pair => pair.Value != null || !properties.Any(p => p.Name == pair.Key)).ToDictionary(pair => pair.Key, pair => pair.Value)));

            if (result is IReadComplete)
                completed.Add((IReadComplete)result);
            return result;
        }

        private static Type FindType(string name)
        {
            Type type = TypeUtilities.FindTypeByFullName(name);
            if (type == null)
                throw new InvalidDataException("Type '" + name + "' of the serialized object graph was not found.");
            return type;
        }

        private static object ConvertTo(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
                return value;
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (target.IsEnum)
                return Enum.ToObject(target, value);
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
                return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
            return value;
        }

        private static string ToInvariantString(object value)
        {
            Type type = value.GetType();
            if (type.IsEnum)
                return value.ToString();
            if (value is IFormattable && !(value is Guid) && type.IsPrimitive || value is decimal)
                return ((IFormattable)value).ToString(value is double || value is float ? "R" : null, CultureInfo.InvariantCulture);
            if (value is DateTime)
                return ((DateTime)value).ToString("o", CultureInfo.InvariantCulture);
            return TypeDescriptor.GetConverter(type).ConvertToInvariantString(value);
        }

        private static object FromInvariantString(Type type, string text)
        {
            if (type.IsEnum)
                return Enum.Parse(type, text);
            if (type == typeof(DateTime))
                return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            if (type.IsPrimitive || type == typeof(decimal))
                return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);
        }
    }
}
