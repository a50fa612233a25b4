namespace NorbeTix.UI.Export
{
	/// <summary>
	/// Represents the possible exporter types
	/// </summary>
	public enum PrintExporterType
	{
		/// <summary>
		/// The output formats available for print export.
		/// </summary>
		Html,
		PDF,
    XLS,
    CSV,
		HTML = Html,
		Excel = XLS
	}
}
