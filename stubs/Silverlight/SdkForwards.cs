// Stands in for the DatePicker and TabControl/TabItem of Silverlight's SDK (the sdk: XAML prefix): WPF has the same classes,
// so they are forwarded to WPF's, and XAML written against the SDK assembly finds them.
using System.Runtime.CompilerServices;

[assembly: TypeForwardedTo(typeof(System.Windows.Controls.DatePicker))]
[assembly: TypeForwardedTo(typeof(System.Windows.Controls.TabItem))]
[assembly: TypeForwardedTo(typeof(System.Windows.Controls.TabControl))]
