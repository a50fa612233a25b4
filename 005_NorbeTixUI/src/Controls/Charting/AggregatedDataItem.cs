using NorbeTix.UI.Utilities;

namespace NorbeTix.UI.Controls.Charting
{
	/// <summary>
	/// One value of a chart series: its label, value and display format, the report data it was
	/// aggregated from, and whether the user can drill into it.
	/// </summary>
	public class AggregatedDataItem
	{
		public AggregatedDataItem(object source, string label, double value, string format, bool navigable)
		{
			this.Source = source;
			this.Label = label;
			this.Value = value;
			this.Format = format;
			this.Navigable = navigable;
		}

		public AggregatedDataItem(string label, double value, bool navigable)
			: this(null, label, value, null, navigable)
		{
		}

		/// <summary>
		/// The report intersection the value comes from (null for made-up items such as "Other").
		/// </summary>
		public object Source { get; private set; }

		public string Label { get; private set; }

		public double? Value { get; private set; }

		public string Format { get; private set; }

		public bool Navigable { get; private set; }

		/// <summary>
		/// A color chosen for the item, overriding the theme (null for none).
		/// </summary>
		public DesignerColor Color { get; set; }

		public override string ToString()
		{
			return string.IsNullOrEmpty(this.Format) ? string.Format("{0}: {1}", this.Label, this.Value) : string.Format("{0}: {1:" + this.Format + "}", this.Label, this.Value);
		}
	}
}
