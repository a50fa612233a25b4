// Stand-in for the Silverlight SDK's System.Windows.Browser.dll, which Mono's reference assemblies lack. Generated
// Silverlight service clients are compiled against it but use none of its types, so it holds none.
using System.Reflection;

[assembly: AssemblyTitle("System.Windows.Browser (Silverlight SDK stand-in)")]
