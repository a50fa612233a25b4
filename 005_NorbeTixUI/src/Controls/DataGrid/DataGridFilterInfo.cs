using DecisionsFramework.Design.ConfigurationStorage.Attributes;

namespace NorbeTix.UI.Controls.DataGrid
{
	/// <summary>
	/// A saved column filter of a grid: the rows whose value at FieldName, formatted with
	/// FormatString, contains FilterText (see SilverGridView.SetFilter).
	/// </summary>
	[Writable]
	public class DataGridFilterInfo
	{
		[WritableValue]
		public string FieldName { get; set; }

		[WritableValue]
		public string FilterText { get; set; }

		[WritableValue]
		public string FormatString { get; set; }
	}
}
