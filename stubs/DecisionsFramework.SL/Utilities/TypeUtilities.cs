// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): finds types by name among
// the application's assemblies and creates instances of them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace DecisionsFramework.Utilities
{
    public static partial class TypeUtilities
    {
        /// <summary>
        /// The type named by a full or assembly-qualified name; null when no assembly of the
        /// application holds it. Silverlight loads every assembly of the application package at
        /// start; here a name not found among the loaded assemblies first loads the assemblies they
        /// reference (the application's), so a part nothing has touched yet is found too.
        /// </summary>
        public static Type FindTypeByFullName(string typeName)
        {
            if (string.IsNullOrWhiteSpace(typeName)) return null;
            Type type = Type.GetType(typeName, false);
            if (type != null) return type;
            string fullName = typeName.Split(',')[0].Trim();
            return FindInLoadedAssemblies(fullName) ?? (LoadReferencedAssemblies() ? FindInLoadedAssemblies(fullName) : null);
        }

        private static Type FindInLoadedAssemblies(string fullName)
        {
            return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(fullName, false)).FirstOrDefault(t => t != null);
        }

        private static readonly HashSet<string> walkedAssemblies = new HashSet<string>();

        /// <summary>
        /// Loads what the loaded assemblies reference, and what those reference in turn; each
        /// assembly is walked once. True when an assembly was walked for the first time.
        /// </summary>
        private static bool LoadReferencedAssemblies()
        {
            lock (walkedAssemblies)
            {
                bool walked = false;
                Queue<Assembly> pending = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic));
                while (pending.Count > 0)
                {
                    Assembly assembly = pending.Dequeue();
                    if (!walkedAssemblies.Add(assembly.FullName)) continue;
                    walked = true;
                    foreach (AssemblyName name in assembly.GetReferencedAssemblies().Where(n => !walkedAssemblies.Contains(n.FullName)))
                    {
                        try { pending.Enqueue(Assembly.Load(name)); }
                        catch (IOException) { } // not shipped with the application (a framework the basis lacks)
                    }
                }
                return walked;
            }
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
