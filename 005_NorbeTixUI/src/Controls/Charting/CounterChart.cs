/*
 * Shows the first data item as a single counter whose style follows the thresholds in a
 * CounterChartInfo. Threshold changes, ChartInfo property changes and new data all end in
 * RefreshCounter, which sets trend, style and label visibility on the one counter created in the
 * constructor.
 */
using System.Linq;
using NorbeTix.UI.Controls.Charting.Primitives;
using NorbeTix.UI.Themes;
using DecisionsFramework.Design.Report;
using System.ComponentModel;

namespace NorbeTix.UI.Controls.Charting
{
    public class CounterChart : SingleSeriesChart
    {
        public CounterChart()
        {
            this.chartInfo = ChartInfo.BuildChartInfo(ChartType.CounterChart);
            this.counter = new Counter();
            ThemeManager.SetStyleKey(this, "Charts.CounterChart");
        }

        public Counter Counter
        {
            get { return counter; }
            // The counter is created once in the constructor and kept, so replacing it is refused.
            set { throw new System.NotSupportedException("Changing the Counter property is not supported."); }
        }
        /// <summary>
        /// Copies the thresholds and historical settings from the incoming info onto the current
        /// CounterChartInfo, then restyles the counter; nothing is copied when there is no current
        /// info or the new one is not a CounterChartInfo.
        /// </summary>
        protected override void BeforeSettingChartInfo(ChartInfo newValue)
        {
            base.BeforeSettingChartInfo(newValue);
            if (this.ChartInfo == null)
                return;

            CounterChartInfo newChartinfo = newValue as CounterChartInfo;
            if (newChartinfo == null)
                return;
            if (this.ChartInfo is CounterChartInfo)
            {
                ((CounterChartInfo)this.ChartInfo).LowValue = newChartinfo.LowValue;
                ((CounterChartInfo)this.ChartInfo).NormalValue = newChartinfo.NormalValue;
                ((CounterChartInfo)this.ChartInfo).HighValue = newChartinfo.HighValue;
                ((CounterChartInfo)this.ChartInfo).HistoricalValueMode = newChartinfo.HistoricalValueMode;
                ((CounterChartInfo)this.ChartInfo).HistoricalValue = newChartinfo.HistoricalValue;
            }

            RefreshCounter();
        }
        protected override void OnChartInfoPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RefreshCounter();
        }
        public override void BuildChartElements()
        {
            // With an empty data source the counter gets no item, since FirstOrDefault returns
            // null.
            this.Counter.DataItem = this.DataSource.FirstOrDefault();
            RefreshCounter();
        }

        private void RefreshCounter()
        {
            CounterChartInfo chartInfo = this.ChartInfo as CounterChartInfo;
            if (chartInfo == null)
                return;
            // The trend indicator shows for any historical mode other than None.
            counter.ShowTrendIndicator = chartInfo.HistoricalValueMode != HistoricalValueMode.None;
            counter.HistoricalValue = chartInfo.HistoricalValue;
            // Only LowValue and NormalValue pick the style: with Low 10 and Normal 50, a value of
            // 10 is low, 30 is normal and 51 is high; ReverseLowAndHighStyles swaps the low and
            // high styles.
            if (counter.Value <= chartInfo.LowValue)
                ThemeManager.SetStyleKey(counter, chartInfo.ReverseLowAndHighStyles ? CHART_COUNTER_STYLE_HIGH : CHART_COUNTER_STYLE_LOW);
            else if (counter.Value <= chartInfo.NormalValue)
                ThemeManager.SetStyleKey(counter, CHART_COUNTER_STYLE_NORMAL);
            else
                ThemeManager.SetStyleKey(counter, chartInfo.ReverseLowAndHighStyles ? CHART_COUNTER_STYLE_LOW : CHART_COUNTER_STYLE_HIGH);
            // LabelAndValue turns on both label and value, while Label or Value turns on just one.
            counter.ShowLabel = ChartInfo.ChartLabelType == ChartLabelType.Label || ChartInfo.ChartLabelType == ChartLabelType.LabelAndValue;
            counter.ShowValue = ChartInfo.ChartLabelType == ChartLabelType.Value || ChartInfo.ChartLabelType == ChartLabelType.LabelAndValue;
        }

        internal const string CHART_COUNTER_STYLE_HIGH = "Charts.CounterHigh";
        internal const string CHART_COUNTER_STYLE_LOW = "Charts.CounterLow";
        internal const string CHART_COUNTER_STYLE_NORMAL = "Charts.CounterNormal";
        private Counter counter;
    }
}
