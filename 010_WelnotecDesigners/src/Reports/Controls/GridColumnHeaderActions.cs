/*
 * Shows sort and group buttons inside a data grid column header and turns their clicks into calls
 * on the owning ReportDesignerDataGrid. The header's column and the grid are looked up through
 * GetProvidedStuff each time they are needed; only the template parts are kept in fields.
 * OnApplyTemplate picks up the buttons and panel, the first Loaded event copies the grid's sort
 * and group state onto them, and ShouldShowPreviewActions switches the icons between current and
 * next state. A sort click on an unsorted column while other sorts exist opens a menu to choose
 * between adding a sub sort and replacing the existing sorts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.DataGrid;
using NorbeTix.UI.Providers;
using DecisionsFramework.Design.Report;

namespace Welnotec.Designers.Reports.Controls
{
    public sealed class GridColumnHeaderActions : ContentControl
    {
        #region Fields

        /// <summary>
        /// Defaults to false; each change calls ShowPreviewActions with the new value through
        /// OnShouldShowPreviewActionsChanged.
        /// </summary>
        public static readonly DependencyProperty
            ShouldShowPreviewActionsProperty = DependencyProperty.Register( "ShouldShowPreviewActions", typeof( Boolean ), typeof( GridColumnHeaderActions ), new PropertyMetadata( false, OnShouldShowPreviewActionsChanged ) );

        /// <summary>
        /// Whether to show either the group grid column or sort order state icon
        /// </summary>
        /// <value>if false then it will show the default icon state; otherwise show the next state icon</value>
        public Boolean ShouldShowPreviewActions
        {
            get { return (Boolean)GetValue( ShouldShowPreviewActionsProperty ); }
            set { SetValue( ShouldShowPreviewActionsProperty, value ); }
        }

        private static void OnShouldShowPreviewActionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridColumnHeaderActions owner = d as GridColumnHeaderActions;
            if (owner != null)
            {
                owner.ShowPreviewActions((Boolean)e.NewValue);
            }
        }

        #endregion Fields

        private SilverDataGridSortActionButton btnSort;
        private SilverDataGridGroupActionButton btnGroup;
        private UIElement actionsPanel;

        public GridColumnHeaderActions()
        {
            Loaded += OnLoaded;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            actionsPanel = GetTemplateChild( "ActionsPanel" ) as UIElement;

            // Old buttons are unhooked before the template parts are fetched again, so reapplying
            // the template leaves no handlers on discarded buttons; missing or differently typed
            // parts become null and are skipped.
            if (btnGroup != null)
                btnGroup.Click -= OnGroupButtonClick;
            btnGroup = GetTemplateChild( "GroupButton" ) as SilverDataGridGroupActionButton;
            if (btnGroup != null)
                btnGroup.Click += OnGroupButtonClick;

            if (btnSort != null)
                btnSort.Click -= OnSortButtonClick;
            btnSort = GetTemplateChild( "SortButton" ) as SilverDataGridSortActionButton;
            if (btnSort != null)
                btnSort.Click += OnSortButtonClick;
        }

        private void OnLoaded(Object sender, RoutedEventArgs e)
        {
            // Detached on the first run, so button state is read from the grid only on the first
            // load.
            Loaded -= OnLoaded;

            DataGridColumn column = GetColumn();
            ReportDesignerDataGrid grid = GetGrid();

            if (grid != null && column != null)
            {
                // The panel is made visible only when the column can be sorted or grouped;
                // otherwise it keeps whatever visibility the template gives it.
                if (actionsPanel != null && (grid.CanSort( column ) || grid.CanGroup( column )))
                {
                    actionsPanel.Visibility = Visibility.Visible;
                }

                if (btnSort != null)
                {
                    btnSort.IsEnabled = grid.CanSort( column );
                    btnSort.SortOrder = grid.GetColumnSortMode( column );
                }

                if (btnGroup != null)
                {
                    btnGroup.IsEnabled = grid.CanGroup( column );
                    btnGroup.IsGrouped = grid.IsGroupedByColumn( column );
                }
            }
        }

        private void OnGroupButtonClick(Object sender, RoutedEventArgs e)
        {
            DataGridColumn column = GetColumn();
            if (column != null)
            {
                ReportDesignerDataGrid grid = GetGrid();
                if (grid != null)
                {
                    // A column already grouped is ungrouped and any other column is grouped, both
                    // by the column's field name.
                    if (grid.IsGroupedByColumn( column ))
                        grid.UngroupColumn( column.GetColumnFieldName() );
                    else
                        grid.GroupColumn( column.GetColumnFieldName() );
                }
            }
        }

        private void OnSortButtonClick(Object sender, RoutedEventArgs e)
        {
            DataGridColumn column = GetColumn();
            if (column != null)
            {
                ReportDesignerDataGrid grid = GetGrid();
                if (grid != null)
                {
                    // With no sorts on the grid, or when this column is already one of them, the
                    // click just toggles this column's sort order; the menu only comes up for a
                    // new column joining existing sorts.
                    if (grid.SortByColumns.Length > 0)
                    {
                        if (grid.IsSortedByColumn( column ))
                        {
                            ToggleColumnSorting();
                        }
                        else
                        {
                            List<ContextMenuItem> menuItems = new List<ContextMenuItem>();

                            // Example: with the grid grouped by a column headed Region and sorted
                            // by one headed Name, clicking an unsorted Date column gives subSorts
                            // listing both 'Region' and 'Name', while currentSorts lists only
                            // 'Name' because grouped columns are left out there.
                            String subSorts = BuildSortedColumns( grid );
                            if (!String.IsNullOrEmpty( subSorts ))
                            {
                                menuItems.Add( new ContextMenuItem( String.Format( "Add this as a sub sort to {0}", subSorts ), (menuItem) => ToggleColumnSorting() ) );
                            }

                            String currentSorts = BuildSortedColumns( grid, false );
                            // Empty when every sorted column is also grouped, in which case only
                            // the sub sort choice is offered.
                            if (!String.IsNullOrEmpty( currentSorts ))
                            {
                                menuItems.Add( new ContextMenuItem( String.Format( "Clear {0} sort and make this primary", currentSorts ), (menuItem) => SetPrimarySorting() ) );
                            }

                            // If neither list matched any grid column, no menu is shown and the
                            // sort is toggled directly.
                            if (menuItems.Count > 0)
                            {
                                new ContextMenuView( menuItems )
                                    { Highlighted = true, AutoHideMenu = true, AutoCloseMenu = true }.ShowAtBottom( this );
                            }
                            else
                            {
                                ToggleColumnSorting();
                            }
                        }
                    }
                    else
                    {
                        ToggleColumnSorting();
                    }
                }
            }
        }

        private void ToggleColumnSorting()
        {
            DataGridColumn column = GetColumn();
            ReportDesignerDataGrid grid = GetGrid();
            if (column != null && grid != null)
            {
                // A descending column goes back to unsorted only when the grid is not grouped by
                // it, so a grouped column keeps a sort order.
                if (btnSort.SortOrder == SortOrder.None)
                    grid.SetColumnSorting( column, SortOrder.Ascending );
                if (btnSort.SortOrder == SortOrder.Ascending)
                    grid.SetColumnSorting( column, SortOrder.Descending );
                else if (btnSort.SortOrder == SortOrder.Descending && !grid.IsGroupedByColumn( column ))
                    grid.SetColumnSorting( column, SortOrder.None );
            }
        }

        private void SetPrimarySorting()
        {
            DataGridColumn column = GetColumn();
            ReportDesignerDataGrid grid = GetGrid();
            if (column != null && grid != null)
            {
                // Clearing the other sorts and making this column primary is left to the grid.
                grid.SetPrimarySorting( column );
            }
        }

        private void ShowPreviewActions(Boolean showActions)
        {
            // Previewing shows a next-state icon only where a button is at rest: the sort button
            // when unsorted and the group button when not grouped; turning preview off restores
            // both buttons to their current state.
            if (showActions)
            {
                if (btnSort != null && btnSort.SortOrder == SortOrder.None)
                    btnSort.ShowNextState();

                if (btnGroup != null && !btnGroup.IsGrouped)
                    btnGroup.ShowNextState();
            }
            else
            {
                if (btnSort != null)
                    btnSort.ShowCurrentState();

                if (btnGroup != null)
                    btnGroup.ShowCurrentState();
            }
        }

        private DataGridColumn GetColumn()
        {
            // Null when no column header is found for this control, which makes every caller do
            // nothing.
            DataGridColumnHeader columnHeader = this.GetProvidedStuff<DataGridColumnHeader>();
            return columnHeader != null 
                ? DataGridColumn.GetColumnContainingElement( columnHeader )
                : null;
        }

        private ReportDesignerDataGrid GetGrid()
        {
            return this.GetProvidedStuff<ReportDesignerDataGrid>();
        }

        /// <summary>
        /// Maps sorted and grouped field names to the header texts of matching grid columns, quoted
        /// and comma separated. The HashSet keeps a column that is both grouped and sorted from
        /// being listed twice, and names with no matching column are dropped. With includeGrouping
        /// false, grouped columns are excluded even when they are also sorted.
        /// </summary>
        private String BuildSortedColumns(SilverGridView grid, Boolean includeGrouping = true)
        {
            StringBuilder columns = new StringBuilder();
            HashSet<String> sortedColumns = new HashSet<String>();

            String columnName;
            if (includeGrouping)
            {
                foreach (String groupedColumn in grid.GroupByColumns)
                {
                    columnName = groupedColumn;
                    sortedColumns.Add( columnName );
                }
            }

            foreach (String sortedColumn in grid.SortByColumns)
            {
                columnName = sortedColumn;
                if (includeGrouping)
                    sortedColumns.Add( columnName );
                else
                {
                    if (!grid.GroupByColumns.Contains( columnName ))
                        sortedColumns.Add( columnName );
                }
            }

            foreach (String sortedColumn in sortedColumns)
            {
                columnName = sortedColumn;
                foreach (DataGridColumn column in grid.Columns)
                {
                    if (columnName == column.GetColumnFieldName())
                    {
                        // A comma goes before every entry but the first, giving text such as
                        // 'Region', 'Name'.
                        columns.Append( columns.Length > 0 ? ", " : String.Empty )
                            .AppendFormat( "'{0}'", column.Header.ToString() );
                    }
                }
            }

            return columns.ToString();
        }
    }
}
