// Stands in for the DataGrid of Silverlight's SDK (the sdk: XAML prefix): WPF has the same classes, so they are
// forwarded to WPF's, and XAML written against the SDK assembly finds them.
using System.Runtime.CompilerServices;

[assembly: TypeForwardedTo(typeof(System.Windows.Controls.DataGrid))]
[assembly: TypeForwardedTo(typeof(System.Windows.Controls.DataGridTextColumn))]
[assembly: TypeForwardedTo(typeof(System.Windows.Controls.DataGridTemplateColumn))]
