using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using DecisionsFramework.Design.Report;
using NorbeTix.UI.Themes;

namespace NorbeTix.UI.Controls.Charting
{
	/// <summary>
	/// Draws each series of values as a series of the charting toolkit of the ChartInfo's type
	/// (bars, columns, lines, areas, dots or bubbles), one data point per label. Setting DataSource
	/// rebuilds the series.
	/// </summary>
	public class SeriesChart : ToolkitChart, IChartSeries
	{
		private Dictionary<string, List<AggregatedDataItem>> dataSource = new Dictionary<string, List<AggregatedDataItem>>();
		private readonly ObservableCollection<ChartLegendItem> legendItems = new ObservableCollection<ChartLegendItem>();

		public SeriesChart()
		{
			ThemeManager.SetStyleKey(this, "Charts.SeriesChart");
		}

		public ChartHost Host { get; set; }

		public ChartInfo ChartInfo { get; set; }

		public Dictionary<string, List<AggregatedDataItem>> DataSource
		{
			get { return this.dataSource; }
			set
			{
				this.dataSource = value ?? new Dictionary<string, List<AggregatedDataItem>>();
				this.BuildChartElements();
			}
		}

		public bool HasData
		{
			get { return this.dataSource.Values.Any(items => items.Any(i => i.Value.HasValue)); }
		}

		ObservableCollection<ChartLegendItem> IChart.LegendItems
		{
			get { return this.legendItems; }
		}

		/// <summary>
		/// The toolkit series that draws a chart type (null for a type that is not a series chart).
		/// </summary>
		public static DataPointSeries CreateSeries(ChartType type)
		{
			switch (type)
			{
				case ChartType.BarChart:
				case ChartType.SimpleBarChart:
				case ChartType.StackedBarChart:
				case ChartType.MixedBarChart:
				case ChartType.BulletChart:
					return new BarSeries();
				case ChartType.ColumnChart:
				case ChartType.WinLossChart:
					return new ColumnSeries();
				case ChartType.LineChart:
					return new LineSeries();
				case ChartType.AreaChart:
					return new AreaSeries();
				case ChartType.DotChart:
					return new ScatterSeries();
				case ChartType.BubbleChart:
					return new BubbleSeries();
				default:
					return null;
			}
		}

		public void BuildChartElements()
		{
			this.Series.Clear();
			this.legendItems.Clear();
			if (this.ChartInfo == null)
				return;
			foreach (KeyValuePair<string, List<AggregatedDataItem>> values in this.dataSource)
			{
				DataPointSeries series = CreateSeries(this.ChartInfo.ChartType);
				if (series == null)
					return;
				series.Title = values.Key;
				series.IndependentValuePath = "Label";
				series.DependentValuePath = "Value";
				series.ItemsSource = values.Value.Where(i => i.Value.HasValue).ToList();
				this.Series.Add(new ToolkitSeries(series));
				this.legendItems.Add(new ChartLegendItem(values.Key, series.Foreground));
			}
		}

		/// <summary>
		/// Puts the chart into the area, taking it from any previous one.
		/// </summary>
		public void Show(Panel area)
		{
			ChartHost.Place(this, area);
		}

		/// <summary>
		/// One toolkit series of the chart, with its data points and legend item.
		/// </summary>
		private sealed class ToolkitSeries : IToolkitSeries
		{
			private readonly DataPointSeries series;

			public ToolkitSeries(DataPointSeries series)
			{
				this.series = series;
			}

			public ToolkitChart Owner { get; set; }

			public IEnumerable<DataPoint> DataPoints
			{
				get { return this.series.ActiveDataPoints; }
			}

			public LegendItem LegendItem
			{
				get { return this.series.LegendItems.OfType<LegendItem>().FirstOrDefault(); }
			}

			public Style DataPointStyle
			{
				get { return this.series.DataPointStyle; }
			}
		}
	}
}
