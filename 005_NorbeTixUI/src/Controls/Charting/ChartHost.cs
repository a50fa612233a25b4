using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DecisionsFramework.Design.Report;
using NorbeTix.UI.Themes;

namespace NorbeTix.UI.Controls.Charting
{
	/// <summary>
	/// Hosts the chart of a ChartInfo: makes the chart control of its ChartType, feeds it the
	/// values (the report's total, or the series of a ChartSource) and draws it, showing a message
	/// when there is nothing to draw. The chart asks the host to navigate to or browse a value.
	/// </summary>
	public class ChartHost : ContentControl
	{
		private static readonly Dictionary<ChartType, string> knownCharts = new Dictionary<ChartType, string>
		{
			{ ChartType.CounterChart, "Counter" },
			{ ChartType.CountersChart, "Counters" },
			{ ChartType.GaugeChart, "Gauge" },
			{ ChartType.Pie, "Pie" },
			{ ChartType.Doughnut, "Doughnut" },
			{ ChartType.BarChart, "Bars" },
			{ ChartType.SimpleBarChart, "Simple Bars" },
			{ ChartType.StackedBarChart, "Stacked Bars" },
			{ ChartType.MixedBarChart, "Mixed Bars" },
			{ ChartType.WinLossChart, "Win/Loss Bars" },
			{ ChartType.BulletChart, "Bullets" },
			{ ChartType.ColumnChart, "Columns" },
			{ ChartType.LineChart, "Lines" },
			{ ChartType.AreaChart, "Areas" },
			{ ChartType.DotChart, "Dots" },
			{ ChartType.BubbleChart, "Bubbles" }
		};

		private readonly Grid area = new Grid();
		private readonly TextBlock noDataMessage = new TextBlock { Text = "No data to display.", HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
		private ChartInfo chartInfo;
		private IChart chart;
		private ChartSource source;
		private IEnumerable<string> seriesNames;
		private string defaultSeries;
		private readonly List<string> path = new List<string>();

		public ChartHost()
		{
			this.area.Children.Add(this.noDataMessage);
			this.Content = this.area;
			this.HorizontalContentAlignment = HorizontalAlignment.Stretch;
			this.VerticalContentAlignment = VerticalAlignment.Stretch;
			ThemeManager.SetStyleKey(this, "Charts.ChartHost");
		}

		/// <summary>
		/// The chart types the host can draw, with their display names.
		/// </summary>
		public static IDictionary<ChartType, string> KnownCharts
		{
			get { return knownCharts; }
		}

		/// <summary>
		/// The items holding the count largest values, by label.
		/// </summary>
		public static Dictionary<string, AggregatedDataItem> FindNMaxElements(IEnumerable<AggregatedDataItem> items, int count)
		{
			Dictionary<string, AggregatedDataItem> result = new Dictionary<string, AggregatedDataItem>();
			foreach (AggregatedDataItem item in (items ?? Enumerable.Empty<AggregatedDataItem>()).OrderByDescending(i => i.Value))
			{
				if (result.Count >= count)
					break;
				if (item.Label != null && !result.ContainsKey(item.Label))
					result.Add(item.Label, item);
			}
			return result;
		}

		public bool HideNoDataMessage { get; set; }

		/// <summary>
		/// The chart drawn, made from ChartInfo.
		/// </summary>
		public IChart Chart
		{
			get { return this.chart; }
		}

		public ChartInfo ChartInfo
		{
			get { return this.chartInfo; }
			set
			{
				this.chartInfo = value;
				this.chart = value == null ? null : CreateChart(value.ChartType);
				if (this.chart != null)
				{
					this.chart.Host = this;
					this.chart.ChartInfo = value;
				}
			}
		}

		public ChartType ChartType
		{
			get { return this.chartInfo == null ? default(ChartType) : this.chartInfo.ChartType; }
			set { this.ChartInfo = ChartInfo.BuildChartInfo(value); }
		}

		private static IChart CreateChart(ChartType type)
		{
			switch (type)
			{
				case ChartType.CounterChart:
					return new CounterChart();
				case ChartType.CountersChart:
					return new CountersChart();
				case ChartType.GaugeChart:
					return new GaugeChart();
				case ChartType.Pie:
				case ChartType.Doughnut:
					return new PieChart();
				default:
					return type == ChartType.Table ? null : new SeriesChart();
			}
		}

		/// <summary>
		/// Feeds the chart the report's total (a single value).
		/// </summary>
		public void Setup(int totalRows)
		{
			IChartSingleSeries single = this.chart as IChartSingleSeries;
			if (single != null)
				single.DataSource = new List<AggregatedDataItem> { new AggregatedDataItem("Total", totalRows, false) };
		}

		/// <summary>
		/// Feeds the chart the top level values of the source: the default series for a single
		/// series chart, every series otherwise.
		/// </summary>
		public void Setup(ChartSource source)
		{
			this.Setup(source, null, null);
		}

		/// <summary>
		/// As Setup(source), reading only the given series (all when null), with defaultSeries
		/// (the source's first when null) for a single series chart. Starts again at the top level.
		/// </summary>
		public void Setup(ChartSource source, IEnumerable<string> seriesNames, string defaultSeries)
		{
			this.source = source;
			this.seriesNames = seriesNames;
			this.defaultSeries = defaultSeries;
			this.path.Clear();
			this.SetupLevel();
		}

		/// <summary>
		/// Feeds the chart the source's values one level below the shown path.
		/// </summary>
		private void SetupLevel()
		{
			if (this.source == null || this.chart == null)
				return;
			Dictionary<string, List<AggregatedDataItem>> items = this.source.GetItems(this.path, this.seriesNames);
			if (this.chart is IChartSingleSeries)
			{
				string series = this.defaultSeries ?? this.source.GetDefaultSeries();
				List<AggregatedDataItem> values;
				((IChartSingleSeries)this.chart).DataSource = series != null && items.TryGetValue(series, out values) ? values : items.Values.FirstOrDefault();
			}
			else if (this.chart is IChartSeries)
			{
				((IChartSeries)this.chart).DataSource = items;
			}
		}

		/// <summary>
		/// Draws the chart into the host, or the no-data message.
		/// </summary>
		public void DrawChart()
		{
			foreach (UIElement child in this.area.Children.OfType<UIElement>().Where(c => c != this.noDataMessage).ToArray())
				this.area.Children.Remove(child);
			bool hasData = this.chart != null && this.chart.HasData;
			this.noDataMessage.Visibility = hasData || this.HideNoDataMessage ? Visibility.Collapsed : Visibility.Visible;
			if (this.chart == null)
				return;
			this.chart.BuildChartElements();
			this.chart.Show(this.area);
		}

		/// <summary>
		/// Puts a chart into the area, taking it from any previous one.
		/// </summary>
		internal static void Place(FrameworkElement chart, Panel area)
		{
			Panel previous = chart.Parent as Panel;
			if (previous != null && previous != area)
				previous.Children.Remove(chart);
			if (area != null && !area.Children.Contains(chart))
				area.Children.Add(chart);
		}

		/// <summary>
		/// Raised when the user asks to go to the entity behind a value.
		/// </summary>
		public event Action<AggregatedDataItem> NavigateRequested;

		/// <summary>
		/// Raised when the user asks to browse the data behind a value.
		/// </summary>
		public event Action<AggregatedDataItem> BrowseDataRequested;

		/// <summary>
		/// Shows the values one level below a navigable value.
		/// </summary>
		public void NavigateTo(AggregatedDataItem item)
		{
			if (item == null || !item.Navigable)
				return;
			if (this.source != null)
			{
				this.path.Add(item.Label);
				this.SetupLevel();
				this.DrawChart();
			}
			if (this.NavigateRequested != null)
				this.NavigateRequested(item);
		}

		/// <summary>
		/// Browses the data of the matrix intersection behind a value (the value's Source).
		/// </summary>
		public Action<DecisionsFramework.Design.Report.Matrix.IntersectionData> BrowseDataAction { get; set; }

		public void BrowseData(AggregatedDataItem item)
		{
			if (item != null && this.BrowseDataRequested != null)
				this.BrowseDataRequested(item);
			if (item != null && this.BrowseDataAction != null && item.Source is DecisionsFramework.Design.Report.Matrix.IntersectionData)
				this.BrowseDataAction((DecisionsFramework.Design.Report.Matrix.IntersectionData)item.Source);
		}
	}
}
