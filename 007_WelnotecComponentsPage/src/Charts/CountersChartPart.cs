/*
 * Shows a group of counters as a 200 by 150 chart part with no title, no data browsing and no
 * series editing. When the template is applied, chart elements are rebuilt, but only if the host
 * holds a CountersChart that already has a data source.
 */
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.Charting;

using DecisionsFramework.Design.Form;
using DecisionsFramework.Design.Report;

namespace Welnotec.Components.Page.Charts
{
    public class CountersChartPart : ChartPart
    {
        public CountersChartPart()
        {
            Title = "Counters Chart";
            ComponentName = "Counters Chart";
            ChartInfo = new CountersChartInfo { ChartType = ChartType.CountersChart, EditChartSeries = false, ShowTitle = false, AllowDataBrowsing = false };

            // Applies only if the chart host already exists at construction.
            if (chartHost != null)
                chartHost.HideNoDataMessage = true;

            RequestedWidth = 200;
            RequestedHeight = 150;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            RefreshChart();
        }

        private void RefreshChart()
        {
            if (this.chartHost == null)
                return;
            var countersChart = chartHost.Chart as CountersChart;
            if (countersChart == null || countersChart.DataSource == null)
                return;

            chartHost.Chart.BuildChartElements();
        }
    }
}
