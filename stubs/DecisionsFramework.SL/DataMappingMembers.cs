// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the data mapping members the form
// components of part 006 call: the constructors of DataDescription and OutcomeScenarioData, names of a .NET data
// type, reading members of data objects by name (DataUtilities, DataMemberAccessor), and small type and text helpers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.ServiceLayer.Services.ContextData;

namespace DecisionsFramework.Design.Flow.Mapping
{
    public partial class DataDescription
    {
        public DataDescription(DecisionsType type, string name)
            : this(type, name, false)
        {
        }

        public DataDescription(DecisionsType type, string name, bool isList)
            : this(type, name, isList, true)
        {
        }

        public DataDescription(DecisionsType type, string name, bool isList, bool canBeNull)
            : this(type, name, isList, canBeNull, false)
        {
        }
    }

    public partial class DecisionsType
    {
        /// <summary>A .NET type as a data type.</summary>
        public static implicit operator DecisionsType(Type type)
        {
            return type == null ? null : new DecisionsNativeType(type);
        }

        /// <summary>The id of a user-defined type (DecisionsDefinedType.DefinitionId); null for a .NET type.</summary>
        public string Descriptor
        {
            get
            {
                DecisionsDefinedType definedType = this as DecisionsDefinedType;
                return definedType == null ? null : definedType.DefinitionId;
            }
        }
    }

    public partial class DecisionsNativeType
    {
        public static readonly DecisionsNativeType String = new DecisionsNativeType(typeof(string));

        public static explicit operator DecisionsNativeType(Type type)
        {
            return type == null ? null : new DecisionsNativeType(type);
        }

        public string FullName
        {
            get { return NativeType == null ? null : NativeType.FullName; }
        }

        /// <summary>The type's assembly-qualified name, as the client finds it with TypeUtilities.</summary>
        public string SilverlightAssemblyQualifiedName
        {
            get { return NativeType == null ? null : NativeType.AssemblyQualifiedName; }
        }
    }

    public partial class OutcomeScenarioData
    {
        public OutcomeScenarioData()
        {
        }

        public OutcomeScenarioData(string exitPointName, params DataDescription[] outputData)
        {
            ExitPointName = exitPointName;
            OutputData = outputData;
        }
    }
}

namespace DecisionsFramework.Utilities.Data
{
    /// <summary>Reads one public property or field of a class.</summary>
    public class DataMemberAccessor
    {
        private readonly System.Reflection.PropertyInfo property;
        private readonly System.Reflection.FieldInfo memberField;

        public DataMemberAccessor(System.Reflection.PropertyInfo property)
        {
            this.property = property;
        }

        public DataMemberAccessor(System.Reflection.FieldInfo field)
        {
            this.memberField = field;
        }

        public string Name
        {
            get { return property != null ? property.Name : memberField.Name; }
        }

        public Type DataType
        {
            get { return property != null ? property.PropertyType : memberField.FieldType; }
        }

        public object GetValue(object target)
        {
            if (target == null)
                return null;
            return property != null ? property.GetValue(target, null) : memberField.GetValue(target);
        }

        public void SetValue(object target, object value)
        {
            if (property != null)
                property.SetValue(target, value, null);
            else
                memberField.SetValue(target, value);
        }
    }

    public static partial class DataUtilities
    {
        /// <summary>The public readable properties and public fields of a class.</summary>
        public static DataMemberAccessor[] GetDataMemberAccessorsForClass(this Type type)
        {
            if (type == null)
                return new DataMemberAccessor[0];
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                .Select(p => new DataMemberAccessor(p))
                .Concat(type.GetFields(BindingFlags.Public | BindingFlags.Instance).Select(f => new DataMemberAccessor(f)))
                .ToArray();
        }

        /// <summary>The member of the class with the name; null, or an exception when throwIfMissing, if there is none.</summary>
        public static DataMemberAccessor GetDataMemberAccessor(Type type, string name, bool throwIfMissing, bool ignoreCase)
        {
            StringComparison comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            DataMemberAccessor accessor = GetDataMemberAccessorsForClass(type).FirstOrDefault(a => string.Equals(a.Name, name, comparison));
            if (accessor == null && throwIfMissing)
                throw new ArgumentException(string.Format("Member '{0}' was not found on type '{1}'", name, type == null ? null : type.FullName));
            return accessor;
        }

        /// <summary>The value of the named member of an object (a field of a dynamic object); an exception if it has none.</summary>
        public static object GetValue(object target, string name)
        {
            return GetValue(target, name, true, false);
        }

        public static object GetValue(object target, string name, bool throwIfMissing, bool ignoreCase)
        {
            if (target == null)
                return null;
            StringComparison comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            DynamicObject dynamicObject = target as DynamicObject;
            if (dynamicObject != null)
            {
                DataPair pair = (dynamicObject.Data ?? new DataPair[0]).FirstOrDefault(d => d != null && string.Equals(d.Name, name, comparison));
                if (pair == null && throwIfMissing)
                    throw new ArgumentException(string.Format("Member '{0}' was not found on the dynamic object", name));
                return pair == null ? null : pair.OutputValue;
            }
            DataMemberAccessor accessor = GetDataMemberAccessor(target.GetType(), name, throwIfMissing, ignoreCase);
            return accessor == null ? null : accessor.GetValue(target);
        }

        /// <summary>
        /// One data description per member of a .NET type (its public properties for DataDescriptionType.Properties);
        /// a user-defined type has no members the client knows, so it gives none.
        /// </summary>
        public static DataDescription[] GetDataDescriptionsForType(DecisionsType type, DataDescriptionType descriptionType)
        {
            Type nativeType = type == null ? null : type.GetNativeType();
            if (nativeType == null)
                return new DataDescription[0];
            return nativeType.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.GetIndexParameters().Length == 0
                    && (descriptionType == DataDescriptionType.Write || descriptionType == DataDescriptionType.Input ? p.CanWrite : p.CanRead))
                .Select(p =>
                {
                    Type elementType = p.PropertyType.IsArray ? p.PropertyType.GetElementType() : p.PropertyType;
                    return new DataDescription(elementType, p.Name, p.PropertyType.IsArray, !p.PropertyType.IsValueType || p.PropertyType.IsNullable(), false);
                })
                .ToArray();
        }
    }
}

namespace DecisionsFramework.Utilities
{
    public static partial class TypeUtilities
    {
        /// <summary>The T of a Nullable&lt;T&gt;, the element type of an array; any other type itself.</summary>
        public static Type GetInnerType(this Type type)
        {
            if (type == null)
                return null;
            if (type.IsNullable())
                return Nullable.GetUnderlyingType(type);
            if (type.IsArray)
                return type.GetElementType();
            return type;
        }
    }
}

namespace DecisionsFramework.Utilities.Types
{
    public static partial class TypeExtensions
    {
        /// <summary>The .NET type as a data type.</summary>
        public static DecisionsType ToDecisionsType(this Type type)
        {
            return type;
        }
    }
}

namespace DecisionsFramework
{
    public static partial class StringUtils
    {
        /// <summary>Plain text of a string that may hold HTML: tags go and entities are decoded.</summary>
        public static string GetAsciiText(string text)
        {
            return HtmlToAscii(text);
        }

        /// <summary>The string without characters a variable (or file) name may not hold; runs of them become one underscore.</summary>
        public static string StripInvalidCharactersFromVariableName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return name;
            StringBuilder result = new StringBuilder(name.Length);
            bool lastInvalid = false;
            foreach (char c in name)
            {
                bool valid = char.IsLetterOrDigit(c) || c == '_' || c == '-' || c == '.' || c == ' ';
                if (valid)
                    result.Append(c);
                else if (!lastInvalid)
                    result.Append('_');
                lastInvalid = !valid;
            }
            return result.ToString();
        }
    }
}

namespace DecisionsFramework.Utilities
{
    public static partial class ArrayUtilities
    {
        /// <summary>True when both sequences are null, or hold equal elements in the same order.</summary>
        public static bool AreEqual<T>(IEnumerable<T> x, IEnumerable<T> y)
        {
            if (x == null || y == null)
                return x == null && y == null;
            return x.SequenceEqual(y);
        }
    }
}
