/*
 * Shows procedures in a grid whose select-all box sets or clears IsSelected on each one, and
 * defines a converter that maps a boolean to Visible or Collapsed. InitGrid stores the array that
 * both the grid and the select-all handlers use, so it has to run before either handler fires.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;

using Welnotec.Designers.DatabaseIntegration.Component;

namespace Welnotec.Designers.DatabaseIntegration.Controls
{
    public partial class ProcedureSelector : UserControl
    {
       
        public ProcedureSelector()
        {
            InitializeComponent();
        }

        public ProcedureSelector(SilverProcedureInfo[] procList)
        {
            // Required to initialize variables
            InitializeComponent();
            InitGrid(procList);
        }

        public void InitGrid(SilverProcedureInfo[] procList)
        {
            this.dataGrid.ItemsSource = this.procList = procList;
        }

        private void SelectAllChecked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Sets the flag on the shared array items themselves, so the grid rows bound to them
            // pick up the change.
            Array.ForEach(procList, p => p.IsSelected = true);
        }

        private void SelectAllUnchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            Array.ForEach(procList, p => p.IsSelected = false);
        }

        public override string ToString()
        {
            return "Procedures";
        }

        private SilverProcedureInfo[] procList;

    }

    public class CheckVisibilityConverter : IValueConverter
    {
        public object Convert(
            object value,
            Type targetType,
            object parameter,
            System.Globalization.CultureInfo culture)
        {
            // A null or false value gives Collapsed; only true gives Visible.
            return (value != null && (bool)value) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }

        public object ConvertBack(
            object value,
            Type targetType,
            object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Returns true only for Visible; Hidden and Collapsed both map to false.
            return (System.Windows.Visibility)value == System.Windows.Visibility.Visible;
        }
    }
}
