/*
 * Holds cell content that carries background and selection state as dependency properties and
 * reports selection to the grid. Only IsSelected has a change callback. It walks up the visual
 * tree to the nearest DataGridCell, then from there to the nearest SilverGridView, and passes the
 * cell and the new value to CellSelectionChanged. The content must already sit inside both in the
 * visual tree when IsSelected changes, or the change is not reported. The background and
 * alternation properties have no callbacks, so setting them triggers nothing in this class.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using NorbeTix.UI.Controls.DataGrid;
using NorbeTix.UI.Utilities;

namespace Welnotec.Controls.ReportDesigner
{
    public class ReportCustomCellContent : ContentControl
    {
        public static readonly DependencyProperty UseAlternatedBackgroundProperty =
            DependencyProperty.Register("UseAlternatedBackground", typeof(bool), typeof(ReportCustomCellContent), new PropertyMetadata(false));

        public static readonly DependencyProperty NormalItemBackgroundProperty =
            DependencyProperty.Register("NormalItemBackground", typeof(DesignerColor), typeof(ReportCustomCellContent), null);

        public static readonly DependencyProperty AlternateItemBackgroundProperty =
            DependencyProperty.Register("AlternateItemBackground", typeof(DesignerColor), typeof(ReportCustomCellContent), null);

        public static readonly DependencyProperty IsAlternateProperty =
            DependencyProperty.Register("IsAlternate", typeof(bool), typeof(ReportCustomCellContent), new PropertyMetadata(false));

        /// <summary>
        /// Defaults to false, so the callback first fires when the value is set to true, and after
        /// that only when the value actually changes.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(ReportCustomCellContent), new PropertyMetadata(false, OnIsSelectedChanged));


        public bool UseAlternatedBackground
        {
            get { return (bool)GetValue(UseAlternatedBackgroundProperty); }
            set { SetValue(UseAlternatedBackgroundProperty, value); }
        }

        public DesignerColor NormalItemBackground
        {
            get { return (DesignerColor)GetValue(NormalItemBackgroundProperty); }
            set { SetValue(NormalItemBackgroundProperty, value); }
        }

        public DesignerColor AlternateItemBackground
        {
            get { return (DesignerColor)GetValue(AlternateItemBackgroundProperty); }
            set { SetValue(AlternateItemBackgroundProperty, value); }
        }

        public bool IsAlternate
        {
            get { return (bool)GetValue(IsAlternateProperty); }
            set { SetValue(IsAlternateProperty, value); }
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        private static void OnIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var cell = d as ReportCustomCellContent;
            if (cell != null)
            {
                // FirstOrDefault over the ancestors gives the nearest enclosing cell; when there
                // is no cell or no grid above it, the change is dropped without notice.
                DataGridCell dataGridCell = cell.GetVisualAncestors().OfType<DataGridCell>().FirstOrDefault();
                if (dataGridCell != null)
                {
                    SilverGridView gridView = dataGridCell.GetVisualAncestors().OfType<SilverGridView>().FirstOrDefault();
                    if (gridView != null)
                    {
                        gridView.CellSelectionChanged(dataGridCell, (bool)e.NewValue);
                    }
                }
            }
        }
    }
}
