using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DecisionsFramework.Design.Report;
using NorbeTix.UI.Themes;

namespace NorbeTix.UI.Controls.Charting
{
	/// <summary>
	/// Shows the first data item as a gauge from zero to the high threshold (or the value when it
	/// is larger), styled by the low and normal thresholds like the counter chart.
	/// </summary>
	public class GaugeChart : SingleSeriesChart
	{
		private readonly ProgressBar gauge = new ProgressBar { Minimum = 0, Height = 20, Margin = new Thickness(4) };
		private readonly TextBlock label = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center };

		public GaugeChart()
		{
			this.chartInfo = ChartInfo.BuildChartInfo(ChartType.GaugeChart);
			StackPanel panel = new StackPanel { VerticalAlignment = VerticalAlignment.Center };
			panel.Children.Add(this.gauge);
			panel.Children.Add(this.label);
			this.Content = panel;
			ThemeManager.SetStyleKey(this, "Charts.GaugeChart");
		}

		protected override void OnChartInfoPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			this.BuildChartElements();
		}

		public override void BuildChartElements()
		{
			AggregatedDataItem item = this.DataSource.FirstOrDefault();
			double value = item == null ? 0 : item.Value ?? 0;
			CounterChartInfoBase info = this.ChartInfo as CounterChartInfoBase;
			double high = info == null ? 0 : info.HighValue;
			this.gauge.Maximum = Math.Max(Math.Max(high, value), 1);
			this.gauge.Value = Math.Max(value, 0);

			string text = item == null ? string.Empty : (string.IsNullOrEmpty(item.Format) ? value.ToString() : value.ToString(item.Format));
			ChartLabelType labelType = this.ChartInfo == null ? ChartLabelType.LabelAndValue : this.ChartInfo.ChartLabelType;
			if (item != null && labelType == ChartLabelType.Label)
				text = item.Label;
			else if (item != null && labelType == ChartLabelType.LabelAndValue)
				text = item.Label + " " + text;
			this.label.Text = text;

			if (info == null)
				return;
			// At or below LowValue is low, at or below NormalValue normal, above it high.
			if (value <= info.LowValue)
				ThemeManager.SetStyleKey(this.gauge, info.ReverseLowAndHighStyles ? CHART_GAUGE_STYLE_HIGH : CHART_GAUGE_STYLE_LOW);
			else if (value <= info.NormalValue)
				ThemeManager.SetStyleKey(this.gauge, CHART_GAUGE_STYLE_NORMAL);
			else
				ThemeManager.SetStyleKey(this.gauge, info.ReverseLowAndHighStyles ? CHART_GAUGE_STYLE_LOW : CHART_GAUGE_STYLE_HIGH);
		}

		internal const string CHART_GAUGE_STYLE_HIGH = "Charts.GaugeHigh";
		internal const string CHART_GAUGE_STYLE_LOW = "Charts.GaugeLow";
		internal const string CHART_GAUGE_STYLE_NORMAL = "Charts.GaugeNormal";
	}
}
