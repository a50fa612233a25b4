// Stands in for classes of Silverlight's System.Windows.Controls assembly that WPF has itself: they are forwarded
// to WPF's, so XAML that names the assembly (clr-namespace:System.Windows.Controls;assembly=System.Windows.Controls) finds them.
using System.Runtime.CompilerServices;

[assembly: TypeForwardedTo(typeof(System.Windows.Controls.GridSplitter))]
