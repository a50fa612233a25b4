/*
 * Header button that asks the owning ReportDesignerDataGrid to show the menu for its column,
 * acting on mouse release.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using NorbeTix.UI.Providers;

namespace Welnotec.Designers.Reports.Controls
{
    public sealed class GridColumnHeaderMenuButton : Button
    {
        public GridColumnHeaderMenuButton()
        {
        }

        /// <summary>
        /// Calls OnClick directly on release and skips the base handling; if the header, its column
        /// or the grid cannot be found, nothing happens.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            OnClick();
        }

        /// <summary>
        /// The base OnClick is not called, so the menu call takes the place of the Click event.
        /// </summary>
        protected override void OnClick()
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
                        grid.DisplayColumnMenu( columnHeader, column );
                    }
                }
            }
        }
    }
}
