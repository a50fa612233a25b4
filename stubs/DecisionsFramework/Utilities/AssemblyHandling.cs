// Stand-in for the outside framework's assembly loader (DecisionsFramework.Utilities.AssemblyHandling).
using System;
using System.Reflection;

namespace DecisionsFramework.Utilities
{
    public enum AssemblyMatching
    {
        Exact,
        IgnoreVersion
    }

    public static class AssemblyHandling
    {
        /// <summary>How a full assembly name is compared with the loaded assemblies.</summary>
        public static AssemblyMatching MatchingType { get; set; } = AssemblyMatching.Exact;

        /// <summary>
        /// Returns the assembly of that name ("System.ServiceModel.dll", a simple or a full name):
        /// one already loaded, else one the runtime can load by name. Null when none is found.
        /// </summary>
        public static Assembly TryLoad(string assemblyName)
        {
            if (string.IsNullOrEmpty(assemblyName))
                return null;
            if (assemblyName.EndsWith(".dll", StringComparison.OrdinalIgnoreCase))
                assemblyName = assemblyName.Substring(0, assemblyName.Length - 4);

            bool exact = MatchingType == AssemblyMatching.Exact && assemblyName.Contains(",");
            string simpleName = new AssemblyName(assemblyName).Name;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (exact ? string.Equals(assembly.FullName, assemblyName, StringComparison.OrdinalIgnoreCase)
                          : string.Equals(assembly.GetName().Name, simpleName, StringComparison.OrdinalIgnoreCase))
                    return assembly;
            }

            try
            {
                return Assembly.Load(exact ? assemblyName : simpleName);
            }
            catch (Exception)
            {
            }
            try
            {
#pragma warning disable 618
                return Assembly.LoadWithPartialName(simpleName);
#pragma warning restore 618
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
