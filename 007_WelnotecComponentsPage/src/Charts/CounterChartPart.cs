/*
 * Shows a single counter value from a report as a small 56 by 56 chart part, with no title and no
 * data browsing. The load step fetches a report summary whose kind depends on the historical value
 * mode. The loaded step then passes the summary's row total, and in most modes its historical
 * value, to the chart host and draws it. The summary lives in a field shared by loading, drawing
 * and LoadedTotal, so nothing is drawn until a load has stored one.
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
    public class CounterChartPart : ChartPart
    {
        private ReportSummary reportSummary;
        
        public CounterChartPart()
        {
            Title = "Counter Chart";
            ComponentName = "Counter Chart";
            ChartInfo = new CounterChartInfo
            {
                ChartType = ChartType.CounterChart,
                ShowTitle = false,
                AllowDataBrowsing = false,
                HistoricalValueMode = HistoricalValueMode.CurrentValue
            };
            // The no-data message is hidden only if the host already exists while the constructor
            // runs.
            if (chartHost != null)
                chartHost.HideNoDataMessage = true;

            RequestedWidth = 56;
            RequestedHeight = 56;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            RefreshChart();
        }

        /// <summary>
        /// Rebuilds chart elements only when the host exists, holds a CounterChart and that chart
        /// already has a data source; otherwise it does nothing.
        /// </summary>
        private void RefreshChart()
        {
            if (this.chartHost == null)
                return;
            var counterChart = chartHost.Chart as CounterChart;
            if (counterChart == null || counterChart.DataSource == null)
                return;

            chartHost.Chart.BuildChartElements();
        }

        /// <summary>
        /// Picks the summary call by mode: Provide passes the configured historical source,
        /// ThirtyDays asks for a snapshot summary with both extra arguments null, and every other
        /// mode fetches a plain summary with no source. If ChartInfo is not a CounterChartInfo, the
        /// previous summary is kept.
        /// </summary>
        protected override void LoadReportData()
        {
            var counterChart = ChartInfo as CounterChartInfo;
            if (counterChart == null)
                return;
            if (counterChart.HistoricalValueMode == HistoricalValueMode.Provide)
            {
                this.reportSummary = SilverServices.ReportViewService.GetReportSummary(SilverServices.Context, FolderId, ReportId, counterChart.HistoricalValueSource);
            }
            else if (counterChart.HistoricalValueMode == HistoricalValueMode.ThirtyDays)
            {
                this.reportSummary = SilverServices.ReportViewService.GetReportSummaryBySnapshot(SilverServices.Context, FolderId, ReportId, null, null);
            }
            else
            {
                this.reportSummary = SilverServices.ReportViewService.GetReportSummary(SilverServices.Context, FolderId, ReportId, null);
            }
        }

        protected override void OnReportDataLoaded()
        {
            SetIsBusy(false);

            if (reportSummary != null)
            {
                chartHost.Setup(reportSummary.TotalRows);
                var counterChart = ChartInfo as CounterChartInfo;
                // In Stored mode the historical value already in the chart settings is kept; every
                // other mode overwrites it with the value from the summary just loaded.
                if (counterChart != null && counterChart.HistoricalValueMode != HistoricalValueMode.Stored)
                {
                    counterChart.HistoricalValue = (double)reportSummary.HistoricalValue;
                }

                chartHost.DrawChart();
            }

            // The loaded flag, its change notice and the refresh timer update run even when no
            // summary came back.
            IsDataLoaded = true;
            OnPropertyChanged("IsDataLoaded");

            UpdateRefreshTimer();
        }

        /// <summary>
        /// Null until a summary has been loaded, then that summary's row total.
        /// </summary>
        protected override int? LoadedTotal
        {
            get { return reportSummary == null ? (int?)null : reportSummary.TotalRows; }
        }
        
    }
}
