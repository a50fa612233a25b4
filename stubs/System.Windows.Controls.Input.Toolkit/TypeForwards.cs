// Stands in for the context menu of the Silverlight Toolkit's System.Windows.Controls.Input.Toolkit assembly.
// WPF has these classes itself, so the assembly forwards them to WPF's, and XAML that names this assembly
// (e.g. the form designer's surface menu) finds them.
using System.Runtime.CompilerServices;

[assembly: TypeForwardedTo(typeof(System.Windows.Controls.ContextMenu))]
[assembly: TypeForwardedTo(typeof(System.Windows.Controls.ContextMenuService))]
[assembly: TypeForwardedTo(typeof(System.Windows.Controls.MenuItem))]
