// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): finds types by name among
// the loaded assemblies and creates instances of them.
using System;
using System.Linq;

namespace DecisionsFramework.Utilities
{
    public static partial class TypeUtilities
    {
        /// <summary>
        /// The type named by a full or assembly-qualified name; null when no loaded assembly holds it.
        /// </summary>
        public static Type FindTypeByFullName(string typeName)
        {
            if (string.IsNullOrWhiteSpace(typeName)) return null;
            Type type = Type.GetType(typeName, false);
            if (type != null) return type;
            string fullName = typeName.Split(',')[0].Trim();
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = assembly.GetType(fullName, false);
                if (type != null) return type;
            }
            return null;
        }

        /// <summary>True for Nullable&lt;T&gt;.</summary>
        public static bool IsNullable(this Type type)
        {
            return type != null && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>);
        }

        /// <summary>A new instance of the named type, or null when the type is unknown or isn't a T.</summary>
        public static T InstantiateFromString<T>(string typeName) where T : class
        {
            Type type = FindTypeByFullName(typeName);
            return type == null ? null : Activator.CreateInstance(type) as T;
        }
    }
}
