/*
 * Shows a gauge chart fed by a report summary, using the framework's default gauge settings. The
 * load step stores the summary in a field. The loaded step then sets up the chart host with the
 * summary's row total and draws it. LoadedTotal reads the same field.
 */
using System.Windows;

using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.Charting;

using DecisionsFramework.Design.Form;
using DecisionsFramework.Design.Report;
using DecisionsFramework.Design.Report.Service.Comunication;
using NorbeTix.UI;
using DecisionsFramework.SL;



namespace Welnotec.Components.Page.Charts
{
    public class GaugesChartPart : ChartPart
    {
        private ReportSummary reportSummary;
        
        public GaugesChartPart()
        {
            Title = "Gauge Chart";
            ComponentName = "Gauge Chart";
            ChartInfo = DecisionsFramework.Design.Report.ChartInfo.BuildChartInfo(ChartType.GaugeChart);

            if (chartHost != null)
                chartHost.HideNoDataMessage = true;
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
            var gaugeChart = chartHost.Chart as GaugeChart;
            if (gaugeChart == null || gaugeChart.DataSource == null)
                return;

            chartHost.Chart.BuildChartElements();
        }

        /// <summary>
        /// Fetches a plain summary with no historical source. If ChartInfo is not a GaugeChartInfo,
        /// nothing is fetched and any earlier summary stays in place.
        /// </summary>
        protected override void LoadReportData()
        {
            var summaryChartInfo = ChartInfo as GaugeChartInfo;
            if (summaryChartInfo == null)
                return;
            reportSummary = SilverServices.ReportViewService.GetReportSummary(SilverServices.Context, FolderId, ReportId, null);
        }
        
        /// <summary>
        /// Clears the busy state first. It draws only when a summary is present, but always marks
        /// the part loaded and updates the refresh timer.
        /// </summary>
        protected override void OnReportDataLoaded()
        {
            SetIsBusy(false);

            if (this.reportSummary != null)
            {
                chartHost.Setup(reportSummary.TotalRows);
                chartHost.DrawChart();
            }

            IsDataLoaded = true;
            OnPropertyChanged("IsDataLoaded");

            UpdateRefreshTimer();
        }

        /// <summary>
        /// Null until a summary has been loaded, then its row total.
        /// </summary>
        protected override int? LoadedTotal
        {
            get { return reportSummary == null ? (int?)null : reportSummary.TotalRows; }
        }
        
    }
}
