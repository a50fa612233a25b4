// Stands in for the Silverlight Toolkit's System.Windows.Controls.Toolkit assembly. WPF has these classes itself,
// so the assembly forwards them to WPF's, and XAML that names this assembly finds them.
using System.Runtime.CompilerServices;

[assembly: TypeForwardedTo(typeof(System.Windows.Controls.WrapPanel))]
[assembly: TypeForwardedTo(typeof(System.Windows.Controls.ContextMenu))]
[assembly: TypeForwardedTo(typeof(System.Windows.Controls.ContextMenuService))]
[assembly: TypeForwardedTo(typeof(System.Windows.Controls.MenuItem))]
