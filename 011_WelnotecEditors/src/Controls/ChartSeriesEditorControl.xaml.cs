/*
 * Shows a chart series editor bound to the given view model; clicking add series appends a new
 * chart field to that view model's model.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI.Controls.Charting;

namespace Welnotec.Editors.Controls {
    public partial class ChartSeriesEditorControl:UserControl {
        private ChartFieldsViewModel viewModel;

        public ChartSeriesEditorControl(ChartFieldsViewModel viewModel) {
            InitializeComponent();
            this.viewModel = viewModel;
            // Set after InitializeComponent, so it replaces any DataContext the markup assigns.
            this.DataContext=this.viewModel;
        }

        private void OnAddSeriesClick(object sender,RoutedEventArgs e) {
            viewModel.Model.AddNewChartField();
        }

    }
}
