using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace Welnotec.Designers.Reports.Controls
{
    /// <summary>
    /// The report designer's panel of the report's data sources and filters: two lists of report
    /// elements (SilverReportElement) that the layout fills; a data source can be selected.
    /// </summary>
    public class SilverReportDataFilter : UserControl
    {
        private readonly ListBox dataSourcesList;
        private readonly ItemsControl filtersList;

        public SilverReportDataFilter()
        {
            SelectedDataSources = new ObservableCollection<object>();
            SelectedFilters = new ObservableCollection<object>();

            dataSourcesList = new ListBox { ItemsSource = SelectedDataSources, BorderThickness = new Thickness(0), Margin = new Thickness(0, 2, 0, 6) };
            filtersList = new ItemsControl { ItemsSource = SelectedFilters, Margin = new Thickness(0, 2, 0, 0) };

            StackPanel root = new StackPanel { Margin = new Thickness(4) };
            root.Children.Add(new TextBlock { Text = "Data Sources", FontWeight = FontWeights.Bold });
            root.Children.Add(dataSourcesList);
            root.Children.Add(new TextBlock { Text = "Filters", FontWeight = FontWeights.Bold });
            root.Children.Add(filtersList);
            Content = new ScrollViewer { Content = root, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        }

        /// <summary>The data sources of the report, in the order they were added.</summary>
        public ObservableCollection<object> SelectedDataSources { get; private set; }

        /// <summary>The filters of the report, in the order they were added.</summary>
        public ObservableCollection<object> SelectedFilters { get; private set; }

        /// <summary>Clears the selection in the data sources list.</summary>
        public void UnselectDataSources()
        {
            dataSourcesList.SelectedItem = null;
        }
    }
}
