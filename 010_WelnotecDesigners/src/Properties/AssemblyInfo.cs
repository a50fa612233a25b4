using System.Runtime.CompilerServices;

// The form run's rule selection is internal; its WPF-free rules are tested there.
[assembly: InternalsVisibleTo("Welnotec.Designer.Tests")]
