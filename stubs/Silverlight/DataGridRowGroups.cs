// Stand-in for the row-group headers of Silverlight's SDK DataGrid (System.Windows.Controls.DataGridRowGroupHeader,
// DataGridRowGroupHeaderEventArgs and the DataGrid events LoadingRowGroup / UnloadingRowGroup). WPF's DataGrid draws
// groups through GroupStyle and has neither the header class nor the events, so the events stand here as C# 14
// extension properties that keep the handlers per grid (+= and -= work on them). WPF creates no
// DataGridRowGroupHeader, so nothing raises them here.
using System.Runtime.CompilerServices;

namespace System.Windows.Controls
{
    /// <summary>The header of one group of rows: the grouped property and the indent of its level.</summary>
    public class DataGridRowGroupHeader : Control
    {
        public static readonly DependencyProperty PropertyNameProperty =
            DependencyProperty.Register("PropertyName", typeof(string), typeof(DataGridRowGroupHeader), new PropertyMetadata(null));

        public static readonly DependencyProperty SublevelIndentProperty =
            DependencyProperty.Register("SublevelIndent", typeof(double), typeof(DataGridRowGroupHeader), new PropertyMetadata(20.0));

        public string PropertyName
        {
            get { return (string)GetValue(PropertyNameProperty); }
            set { SetValue(PropertyNameProperty, value); }
        }

        public double SublevelIndent
        {
            get { return (double)GetValue(SublevelIndentProperty); }
            set { SetValue(SublevelIndentProperty, value); }
        }
    }

    public class DataGridRowGroupHeaderEventArgs : EventArgs
    {
        public DataGridRowGroupHeaderEventArgs(DataGridRowGroupHeader rowGroupHeader)
        {
            RowGroupHeader = rowGroupHeader;
        }

        public DataGridRowGroupHeader RowGroupHeader { get; private set; }
    }

    public static class DataGridRowGroupEvents
    {
        private sealed class Handlers
        {
            public EventHandler<DataGridRowGroupHeaderEventArgs> Loading;
            public EventHandler<DataGridRowGroupHeaderEventArgs> Unloading;
        }

        private static readonly ConditionalWeakTable<DataGrid, Handlers> handlers = new ConditionalWeakTable<DataGrid, Handlers>();

        extension(DataGrid grid)
        {
            public EventHandler<DataGridRowGroupHeaderEventArgs> LoadingRowGroup
            {
                get { return handlers.GetOrCreateValue(grid).Loading; }
                set { handlers.GetOrCreateValue(grid).Loading = value; }
            }

            public EventHandler<DataGridRowGroupHeaderEventArgs> UnloadingRowGroup
            {
                get { return handlers.GetOrCreateValue(grid).Unloading; }
                set { handlers.GetOrCreateValue(grid).Unloading = value; }
            }
        }
    }
}
