using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Controls;
using DecisionsFramework.Design.Report;

namespace NorbeTix.UI.Controls.Charting
{
	/// <summary>
	/// Base of the charts that draw one series of values. Setting DataSource or ChartInfo rebuilds
	/// the chart's elements; the subclasses build them in BuildChartElements.
	/// </summary>
	public abstract class SingleSeriesChart : ContentControl, IChartSingleSeries
	{
		protected ChartInfo chartInfo;
		private List<AggregatedDataItem> dataSource = new List<AggregatedDataItem>();
		private readonly ObservableCollection<ChartLegendItem> legendItems = new ObservableCollection<ChartLegendItem>();

		public ChartHost Host { get; set; }

		public ChartInfo ChartInfo
		{
			get { return this.chartInfo; }
			set
			{
				this.BeforeSettingChartInfo(value);
				if (this.chartInfo is INotifyPropertyChanged)
					((INotifyPropertyChanged)this.chartInfo).PropertyChanged -= this.OnChartInfoPropertyChanged;
				this.chartInfo = value;
				if (this.chartInfo is INotifyPropertyChanged)
					((INotifyPropertyChanged)this.chartInfo).PropertyChanged += this.OnChartInfoPropertyChanged;
			}
		}

		/// <summary>
		/// Called with the new value before ChartInfo changes.
		/// </summary>
		protected virtual void BeforeSettingChartInfo(ChartInfo newValue)
		{
		}

		/// <summary>
		/// Called when a setting of the current ChartInfo changes.
		/// </summary>
		protected virtual void OnChartInfoPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
		}

		public List<AggregatedDataItem> DataSource
		{
			get { return this.dataSource; }
			set
			{
				this.dataSource = value ?? new List<AggregatedDataItem>();
				this.BuildChartElements();
			}
		}

		public bool HasData
		{
			get { return this.dataSource.Count > 0; }
		}

		public ObservableCollection<ChartLegendItem> LegendItems
		{
			get { return this.legendItems; }
		}

		/// <summary>
		/// Puts the chart into the area, taking it from any previous one.
		/// </summary>
		public virtual void Show(Panel area)
		{
			ChartHost.Place(this, area);
		}

		public abstract void BuildChartElements();
	}
}
