// Stand-in for the outside framework's type helpers (DecisionsFramework.Utilities.TypeUtilities,
// DecisionsTypeHelper).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace DecisionsFramework.Utilities
{
    public static class TypeUtilities
    {
        /// <summary>
        /// Finds a type by its full name: Type.GetType first, then, when searchLoadedAssemblies is
        /// set, every assembly loaded in the application domain. Returns null when none has it.
        /// </summary>
        public static Type FindTypeByFullName(string fullName, bool searchLoadedAssemblies)
        {
            if (string.IsNullOrEmpty(fullName))
                return null;
            Type type = Type.GetType(fullName, false);
            if (type != null || !searchLoadedAssemblies)
                return type;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = assembly.GetType(fullName, false);
                if (type != null)
                    return type;
            }
            return null;
        }

        /// <summary>The types named by [KnownType] on the type (or on its inner type), attribute and method forms.</summary>
        public static Type[] GetKnownTypes(Type type)
        {
            List<Type> result = new List<Type>();
            Type inner = type.GetInnerType();
            foreach (KnownTypeAttribute attribute in inner.GetCustomAttributes(typeof(KnownTypeAttribute), true))
            {
                if (attribute.Type != null)
                    result.Add(attribute.Type);
                else if (!string.IsNullOrEmpty(attribute.MethodName))
                {
                    MethodInfo method = inner.GetMethod(attribute.MethodName, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                    IEnumerable<Type> types = method == null ? null : method.Invoke(null, new object[0]) as IEnumerable<Type>;
                    if (types != null)
                        result.AddRange(types);
                }
            }
            return result.ToArray();
        }

        /// <summary>The element type of an array, the value type of a Nullable, the item type of a generic collection; else the type itself.</summary>
        public static Type GetInnerType(this Type type)
        {
            if (type.IsArray)
                return type.GetElementType();
            if (type.IsGenericType)
            {
                Type[] args = type.GetGenericArguments();
                if (type.GetGenericTypeDefinition() == typeof(Nullable<>) || (args.Length == 1 && typeof(System.Collections.IEnumerable).IsAssignableFrom(type)))
                    return args[0];
            }
            return type;
        }
    }

    public static class DecisionsTypeHelper
    {
        /// <summary>"Full.Type.Name, AssemblyName": the type name without version, which the client resolves in its own assemblies.</summary>
        public static string GetSilverlightAssemblyQualifiedName(Type type)
        {
            return type.FullName + ", " + type.Assembly.GetName().Name;
        }
    }
}
