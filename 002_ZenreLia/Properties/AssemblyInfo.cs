using System.Runtime.CompilerServices;

// The configuration service class is internal (the server reaches it through its host); the tests and
// the example host call it directly.
[assembly: InternalsVisibleTo("ZenreLia.Tests")]
[assembly: InternalsVisibleTo("ZenreLiaHost")]
