// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): what the client application
// offers the framework: its assemblies (to resolve types in) and its thread pools.
using System.Collections.Generic;
using System.Reflection;

namespace DecisionsFramework.SL
{
    public partial interface IAssemblyResolver
    {
        IEnumerable<Assembly> GetAssemblies();
    }

    public partial interface IThreadPoolProvider
    {
        IThreadPool ThreadPool { get; }
        IThreadPool GetNamedPool(string poolName);
    }
}
