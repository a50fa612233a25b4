/*
 * Extends the chart tab with a Delete Chart button below the chart and re-raises the button's
 * click as RemoveChartClick, leaving removal itself to whoever subscribes.
 */
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Controls.Charting;
using NorbeTix.UI;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Themes;

namespace Welnotec.Designers.Reports.Controls
{
    public class DesignerChartTabItem : ChartTabItem
    {
        #region Variables
        private Button btRemoveChart;
        #endregion

        #region Events
        public event RoutedEventHandler RemoveChartClick;
        #endregion

        #region Methods
        /// <summary>
        /// Forwards the click with the button as sender and the original arguments; with no
        /// subscriber the click does nothing.
        /// </summary>
        protected void OnRemoveChartClick(object sender, RoutedEventArgs e)
        {
            if (RemoveChartClick != null)
                RemoveChartClick(sender, e);
        }

        /// <summary>
        /// Runs from the ChartTabItem constructor in place of the base version, so it must assign
        /// the inherited chart field itself for the Chart property to return it.
        /// </summary>
        protected override void InitChartItem()
        {
            Grid LayoutRoot = new Grid();
            LayoutRoot.VerticalAlignment = VerticalAlignment.Stretch;
            LayoutRoot.HorizontalAlignment = HorizontalAlignment.Stretch;
            // The star row gives the chart all remaining height, and the auto row sizes to the
            // button.
            LayoutRoot.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            LayoutRoot.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });

            chart = new ChartHost();
            chart.VerticalAlignment = VerticalAlignment.Stretch;

            btRemoveChart = new Button();
            btRemoveChart.HorizontalAlignment = HorizontalAlignment.Right;
            btRemoveChart.Margin = new Thickness(0, 5, 10, 5);
            btRemoveChart.SetTranslationKey("Delete Chart");
            btRemoveChart.SetValue(ThemeManager.StyleKeyProperty, "Button");
            btRemoveChart.Click += new RoutedEventHandler(OnRemoveChartClick);

            LayoutRoot.Children.Add(chart);
            LayoutRoot.Children.Add(btRemoveChart);

            Grid.SetRow(chart, 0);
            Grid.SetRow(btRemoveChart, 1);

            Content = LayoutRoot;
        }
        #endregion
    }
}
