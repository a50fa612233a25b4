// Stand-in for the outside framework's assembly type lister (DecisionsFramework.Utilities.AssemblyParser).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace DecisionsFramework.Utilities.AssemblyParser
{
    public static class AssemblyTypesParser
    {
        /// <summary>The full names of the types defined in a .NET assembly file.</summary>
        public static string[] ParseDotNetAssemblyFile(string assemblyFile)
        {
            Assembly assembly = Assembly.LoadFile(Path.GetFullPath(assemblyFile));
            return TypeNames(assembly);
        }

        public static string[] ParseDotNetAssemblies(string[] assemblyFiles)
        {
            return assemblyFiles.Where(f => !string.IsNullOrEmpty(f)).SelectMany(ParseDotNetAssemblyFile).Distinct().ToArray();
        }

        /// <summary>
        /// The full names of the types defined in a Silverlight assembly file. It is read for
        /// reflection only, and its references resolve from the Silverlight SDK directory first,
        /// then from the file's own directory.
        /// </summary>
        public static string[] ParseSLAssemblyFile(string assemblyFile, string silverlightSdkDirectory)
        {
            string fullPath = Path.GetFullPath(assemblyFile);
            ResolveEventHandler resolver = (sender, args) =>
            {
                string fileName = new AssemblyName(args.Name).Name + ".dll";
                foreach (string dir in new[] { silverlightSdkDirectory, Path.GetDirectoryName(fullPath) })
                {
                    if (string.IsNullOrEmpty(dir))
                        continue;
                    string candidate = Path.Combine(dir, fileName);
                    if (File.Exists(candidate))
                        return Assembly.ReflectionOnlyLoadFrom(candidate);
                }
                return Assembly.ReflectionOnlyLoad(args.Name);
            };
            AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve += resolver;
            try
            {
                Assembly assembly = AppDomain.CurrentDomain.ReflectionOnlyGetAssemblies()
                    .FirstOrDefault(a => !a.IsDynamic && string.Equals(a.Location, fullPath, StringComparison.OrdinalIgnoreCase))
                    ?? Assembly.ReflectionOnlyLoadFrom(fullPath);
                return TypeNames(assembly);
            }
            finally
            {
                AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve -= resolver;
            }
        }

        public static string[] ParseSLAssemblies(string[] assemblyFiles, string silverlightSdkDirectory)
        {
            return assemblyFiles.Where(f => !string.IsNullOrEmpty(f)).SelectMany(f => ParseSLAssemblyFile(f, silverlightSdkDirectory)).Distinct().ToArray();
        }

        private static string[] TypeNames(Assembly assembly)
        {
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                types = ex.Types.Where(t => t != null).ToArray();
            }
            return types.Where(t => t.FullName != null).Select(t => t.FullName).ToArray();
        }
    }
}
