using System.ComponentModel;

namespace NorbeTix.UI.Controls.DataGrid
{
	/// <summary>
	/// The saved settings of one grid column: what it shows (binding path, title, type), how it
	/// looks (width, position, visibility, wrapping, alignment, formats) and what the user may do
	/// with it (sort, group, filter).
	/// </summary>
	public partial class DataGridColumnInfo
	{
		public DataGridColumnInfo()
		{
			DisplayIndex = -1;
			IsVisible = true;
			CanUserSort = true;
		}

		public string BindingPath { get; set; }
		public object Header { get; set; }
		public string Title { get; set; }
		public string ToolTip { get; set; }
		public string FullTypeName { get; set; }
		public double Width { get; set; }
		public int DisplayIndex { get; set; }
		public bool IsVisible { get; set; }
		public bool IsHidden { get; set; }
		public DecisionsFramework.Design.Report.TextWrapping Wrapping { get; set; }
		public DecisionsFramework.Design.Report.TextAlignment Alignment { get; set; }
		public bool CanUserSort { get; set; }
		public bool CanUserGroup { get; set; }
		public bool CanUserFilter { get; set; }
		public ListSortDirection? SortOrder { get; set; }
		public DecisionsFramework.Utilities.Data.DateTimeFormat DateTimeFormat { get; set; }
		public DecisionsFramework.Utilities.Data.NumberFormat NumberFormat { get; set; }
		public string StringFormat { get; set; }
	}
}
