using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using NorbeTix.UI.Controls.Charting.Primitives;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Utilities;

namespace NorbeTix.UI.Controls.Charting
{
	/// <summary>
	/// Draws each value as a pie sector sized by its share of the total. Selecting a sector
	/// offers to go to or browse its value (browsing straight away when it cannot be navigated).
	/// </summary>
	public class PieChart : SingleSeriesChart
	{
		private readonly ObservableCollection<PieSector> sectors = new ObservableCollection<PieSector>();

		public PieChart()
		{
			ThemeManager.SetStyleKey(this, "Charts.PieChart");
		}

		public ObservableCollection<PieSector> Sectors
		{
			get { return this.sectors; }
		}

		/// <summary>
		/// The radius of the pie, in pixels.
		/// </summary>
		public double Radius { get; set; } = 100;

		public override void BuildChartElements()
		{
			this.sectors.Clear();
			this.LegendItems.Clear();
			double total = this.DataSource.Sum(i => Math.Max(0, i.Value ?? 0));
			if (total <= 0)
				return;
			Point center = new Point(this.Radius, this.Radius);
			double angle = 0;
			foreach (AggregatedDataItem item in this.DataSource.Where(i => i.Value > 0))
			{
				double share = item.Value.Value / total;
				double next = angle + share * 2 * Math.PI;
				PieSector sector = new PieSector
				{
					Owner = this,
					DataItem = item,
					ActualValue = share,
					Center = center,
					FirstCorner = OnCircle(center, this.Radius, angle),
					SecondCorner = OnCircle(center, this.Radius, next)
				};
				if (item.Color != null)
					sector.Color = item.Color;
				this.sectors.Add(sector);
				this.LegendItems.Add(new ChartLegendItem(item.Label, ColorUtilities.GetBrush(sector.Color)));
				angle = next;
			}
		}

		private static Point OnCircle(Point center, double radius, double angle)
		{
			return new Point(center.X + radius * Math.Sin(angle), center.Y - radius * Math.Cos(angle));
		}

		/// <summary>
		/// A sector was clicked.
		/// </summary>
		internal void HandleSelection(PieSector sector)
		{
			AggregatedDataItem item = sector.DataItem;
			if (item == null || this.Host == null)
				return;
			if (!item.Navigable)
			{
				this.Host.BrowseData(item);
				return;
			}
			sector.ShowMenu(new ContextMenuView(new[]
			{
				new ContextMenuItem(string.Format("Go to {0}", item.Label), i => this.Host.NavigateTo(item)),
				new ContextMenuItem(string.Format("Browse {0}", item.Label), i => this.Host.BrowseData(item))
			}) { AutoHideMenu = true, AutoCloseMenu = true });
		}
	}
}
