using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;

namespace NorbeTix.UI.Controls.Charting
{
	/// <summary>
	/// A chart drawn by series of the charting toolkit: it owns the series, and collects their
	/// legend items.
	/// </summary>
	public class ToolkitChart : ContentControl
	{
		private readonly ObservableCollection<IToolkitSeries> series = new ObservableCollection<IToolkitSeries>();

		public ToolkitChart()
		{
			this.series.CollectionChanged += (s, e) =>
			{
				if (e.NewItems != null)
					foreach (IToolkitSeries added in e.NewItems)
						added.Owner = this;
				if (e.OldItems != null)
					foreach (IToolkitSeries removed in e.OldItems)
						if (removed.Owner == this)
							removed.Owner = null;
			};
		}

		public ObservableCollection<IToolkitSeries> Series
		{
			get { return this.series; }
		}

		/// <summary>
		/// The legend items of all series, in series order.
		/// </summary>
		public IEnumerable<System.Windows.Controls.DataVisualization.Charting.LegendItem> LegendItems
		{
			get { return this.series.Select(s => s.LegendItem).Where(i => i != null); }
		}
	}
}
