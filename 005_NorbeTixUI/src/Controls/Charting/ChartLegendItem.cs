using System.Windows.Media;

namespace NorbeTix.UI.Controls.Charting
{
	/// <summary>
	/// One legend entry of a chart: the label and the brush of its series or slice.
	/// </summary>
	public class ChartLegendItem
	{
		public ChartLegendItem(string label, Brush brush)
		{
			this.Label = label;
			this.Brush = brush;
		}

		public string Label { get; private set; }

		public Brush Brush { get; private set; }
	}
}
