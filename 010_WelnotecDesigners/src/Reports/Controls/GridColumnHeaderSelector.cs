/*
 * Selects its column in the owning ReportDesignerDataGrid when the header area or the header's
 * element named Label is clicked, and reports each size change of this control to the grid as the
 * column's width. The header, the column and the grid are looked up through GetProvidedStuff on
 * every event, and if any of them cannot be found the event does nothing.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using NorbeTix.UI.Providers;

namespace Welnotec.Designers.Reports.Controls
{
    public sealed class GridColumnHeaderSelector : ContentControl
    {
        private FrameworkElement label;

        public GridColumnHeaderSelector()
        {
            SizeChanged += OnSizeChanged;
            Loaded += OnLoaded;
        }

        private void OnLoaded(Object sender, RoutedEventArgs e)
        {
            // Runs only for the first load; a label hooked earlier is unhooked before searching
            // again, so it never gets a second handler.
            Loaded -= OnLoaded;

            if (label != null)
                label.MouseLeftButtonDown -= OnLabelMouseButtonDown;

            DataGridColumnHeader columnHeader = this.GetProvidedStuff<DataGridColumnHeader>();
            if (columnHeader != null)
            {
                // Takes the first FrameworkElement named Label in the header's visual tree, so
                // clicks on the header's label also select the column.
                label = columnHeader.GetVisualDescendants().OfType<FrameworkElement>().FirstOrDefault( item => item.Name == "Label" );
            }

            if (label != null)
                label.MouseLeftButtonDown += OnLabelMouseButtonDown;
        }

        private void OnSizeChanged(Object sender, SizeChangedEventArgs e)
        {
            DataGridColumnHeader columnHeader = this.GetProvidedStuff<DataGridColumnHeader>();
            if (columnHeader != null)
            {
                DataGridColumn column = DataGridColumn.GetColumnContainingElement( columnHeader );
                if (column != null)
                {
                    ReportDesignerDataGrid grid = this.GetProvidedStuff<ReportDesignerDataGrid>();
                    if (grid != null)
                    {
                        // Reports this control's new width, not the header's, as the column width.
                        grid.ColumnSizeChanged( column, e.NewSize.Width );
                    }
                }
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Selection happens before the base handling runs.
            SelectColumn();
            base.OnMouseLeftButtonDown( e );
        }

        private void OnLabelMouseButtonDown(Object sender, MouseButtonEventArgs e)
        {
            SelectColumn();
        }

        private void SelectColumn()
        {
            DataGridColumnHeader columnHeader = this.GetProvidedStuff<DataGridColumnHeader>();
            if (columnHeader != null)
            {
                DataGridColumn column = DataGridColumn.GetColumnContainingElement( columnHeader );
                if (column != null)
                {
                    ReportDesignerDataGrid grid = this.GetProvidedStuff<ReportDesignerDataGrid>();
                    if (grid != null)
                    {
                        grid.SelectColumn( column );
                    }
                }
            }
        }
    }
}
