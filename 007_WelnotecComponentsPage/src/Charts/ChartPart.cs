using System;
using System.Linq;
using System.Windows.Threading;

using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.Charting;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Export;

using DecisionsFramework.Design;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Page;
using DecisionsFramework.Design.Page.Layouts;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Report;
using DecisionsFramework.Design.Report.Matrix;
using DecisionsFramework.SL;

using Welnotec.Components.Page.ReportViewer;

namespace Welnotec.Components.Page.Charts
{
    /// <summary>
    /// Base of the chart parts: shows the chart of ChartInfo for the report named by ChartSource.
    /// At runtime the report data is read off the UI thread (LoadReportData) and drawn on it
    /// (OnReportDataLoaded); subclasses that need other data override both. For printing and
    /// export the part hands the server a chart view, which the server renders as an image.
    /// </summary>
    public class ChartPart : SilverPart, IElementLinkProvider, IPrintExport
    {
        protected ChartHost chartHost;

        private ChartInfo chartInfo;
        private ChartDataSource chartSource;
        private ReportContextInfo contextInfo;
        private Output output;
        private DispatcherTimer refreshTimer;
        private bool autoRefresh;
        private TimeSpan autoRefreshInterval;

        public ChartPart()
        {
            Title = "Chart";
            ComponentName = "Chart";
            chartHost = new ChartHost();
            Content = chartHost;
            // A value's "Browse" opens the rows behind it, as in the report viewer.
            chartHost.BrowseDataAction = i => DataDrillDown.ShowData(contextInfo, i, chartSource != null && chartSource.Mode == ChartDataSourceMode.Matrix, Views.Data, Welnotec.Controls.ReportDesigner.NavigateBehavior.Default);
        }

        #region Properties

        [WritableValue]
        [PropertyHidden]
        public ChartInfo ChartInfo
        {
            get { return chartInfo; }
            set
            {
                chartInfo = value;
                chartHost.ChartInfo = value;
                OnPropertyChanged("ChartInfo");
            }
        }

        /// <summary>
        /// The report (or matrix) the chart reads, with the chosen series.
        /// </summary>
        [PropertyClassification(0, "Chart Source", new[] { "Chart Data" })]
        [ChartSourcePickerEditor]
        [WritableValue]
        public ChartDataSource ChartSource
        {
            get { return chartSource; }
            set
            {
                chartSource = value;
                OnPropertyChanged("ChartSource");
            }
        }

        [PropertyHidden]
        public string ReportId
        {
            get { return chartSource == null ? null : chartSource.ReportId; }
        }

        [PropertyHidden]
        public bool IsDataLoaded { get; protected set; }

        [PropertyClassification(1, "Auto Refresh", new[] { "Refresh Settings" })]
        [WritableValue]
        public bool AutoRefresh
        {
            get { return autoRefresh; }
            set
            {
                autoRefresh = value;
                OnPropertyChanged("AutoRefresh");
            }
        }

        /// <summary>
        /// A zero or negative interval means no timer is created, so auto refresh does nothing.
        /// </summary>
        [PropertyHiddenByValue("AutoRefresh", false, true)]
        [PropertyClassification(2, "Refresh Time", new[] { "Refresh Settings" })]
        [WritableValue]
        public TimeSpan AutoRefreshInterval
        {
            get { return autoRefreshInterval; }
            set
            {
                autoRefreshInterval = value;
                OnPropertyChanged("AutoRefreshInterval");
            }
        }

        #endregion

        #region Loading

        public override void InitializePart(PageContext context)
        {
            base.InitializePart(context);

            if (EnvironmentState == SilverEnvironmentState.Runtime || EnvironmentState == SilverEnvironmentState.Preview)
                LoadChartAsync();
        }

        /// <summary>
        /// Reads the data on a worker thread and draws it on the UI thread. A part without a
        /// report draws its no-data state.
        /// </summary>
        protected void LoadChartAsync()
        {
            if (refreshTimer != null)
                refreshTimer.Stop();

            SetIsBusy(true);
            SilverDispatcher.StartThread(() =>
            {
                try
                {
                    if (!string.IsNullOrEmpty(ReportId))
                        LoadReportData();
                }
                catch (Exception ex)
                {
                    SilverDispatcher.Send(() =>
                    {
                        SetIsBusy(false);
                        OnPartException(ex);
                    });
                    return;
                }
                SilverDispatcher.Send(OnReportDataLoaded);
            });
        }

        /// <summary>
        /// Runs off the UI thread. Builds the report's view on the server, the matrix view for a
        /// matrix source, and keeps its output for drawing.
        /// </summary>
        protected virtual void LoadReportData()
        {
            if (contextInfo == null)
                contextInfo = new ReportContextInfo(this);
            contextInfo.ReportId = ReportId;

            if (chartSource.Mode == ChartDataSourceMode.Matrix)
                contextInfo.LoadMatrixViewInfoAsync();
            else
                contextInfo.LoadReportViewInfoAsync(0);

            output = chartSource.OutputOf(contextInfo.ReportViewContext);
        }

        /// <summary>
        /// Runs on the UI thread: feeds the chart the series of the output (or the report's total
        /// when there is no output) and draws it.
        /// </summary>
        protected virtual void OnReportDataLoaded()
        {
            SetIsBusy(false);

            if (output != null)
                chartHost.Setup(new NorbeTix.UI.Controls.Charting.ChartSource(output), chartSource.SeriesNames(), chartSource.DefaultSeries);
            else if (contextInfo != null)
                chartHost.Setup(contextInfo.RowCount);
            chartHost.DrawChart();

            IsDataLoaded = true;
            OnPropertyChanged("IsDataLoaded");

            UpdateRefreshTimer();
        }

        /// <summary>
        /// Does nothing unless AutoRefresh is on. The timer is one-shot: it starts again after
        /// each load.
        /// </summary>
        protected void UpdateRefreshTimer()
        {
            if (!AutoRefresh)
                return;
            if (refreshTimer == null && AutoRefreshInterval > TimeSpan.Zero)
            {
                refreshTimer = new DispatcherTimer();
                refreshTimer.Interval = AutoRefreshInterval;
                refreshTimer.Tick += OnRefreshTimerTick;
            }
            if (refreshTimer != null)
                refreshTimer.Start();
        }

        private void OnRefreshTimerTick(object sender, EventArgs e)
        {
            refreshTimer.Stop();
            LoadChartAsync();
        }

        protected override void UIDispose(bool disposing)
        {
            if (disposing)
            {
                if (refreshTimer != null)
                {
                    refreshTimer.Stop();
                    refreshTimer.Tick -= OnRefreshTimerTick;
                    refreshTimer = null;
                }
                if (contextInfo != null)
                    contextInfo.Release();
            }
            base.UIDispose(disposing);
        }

        #endregion

        #region IElementLinkProvider

        public ElementUsageData[] GetElementUsages()
        {
            return chartSource == null ? null : chartSource.GetElementUsages();
        }

        #endregion

        #region IPrintExport

        /// <summary>
        /// The chart is printed as an image the server renders from the same chart settings and
        /// the values shown (the top level of the output, or the report's total), at the part's
        /// size, read on the UI thread (export runs on a worker thread, where a part printed
        /// before its data has arrived loads it).
        /// </summary>
        public ExportElement Export(PrintExportContext context)
        {
            if (!IsDataLoaded && !string.IsNullOrEmpty(ReportId))
                LoadReportData();
            int width = 0, height = 0;
            SilverDispatcher.Send(() => { width = (int)ActualWidth; height = (int)ActualHeight; });
            return new ExportChartView
            {
                ComponentId = ComponentId.ToString(),
                FolderId = context != null ? context.FolderId : FolderId,
                ReportId = ReportId,
                ChartInfo = ChartInfo,
                Series = chartSource == null ? null : chartSource.Series,
                Width = width,
                Height = height,
                Items = chartSource == null ? new ChartDataItem[0] : chartSource.ExportItems(output, LoadedTotal)
            };
        }

        /// <summary>
        /// The report's total as last loaded (null before a load).
        /// </summary>
        protected virtual int? LoadedTotal
        {
            get { return contextInfo == null ? (int?)null : contextInfo.RowCount; }
        }

        #endregion
    }
}
