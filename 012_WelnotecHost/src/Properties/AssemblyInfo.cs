using System.Runtime.CompilerServices;

// The portal's local services are internal; their WPF-free rules are tested there.
[assembly: InternalsVisibleTo("Welnotec.Host.Tests")]
