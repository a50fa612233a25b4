namespace NorbeTix.UI.Controls.DataGrid
{
	/// <summary>
	/// The report settings of a grid column that the report viewer hands back to the server as its
	/// ReportColumnInfo: the aggregate kind, subtotal expressions and formats, calculation sources.
	/// </summary>
	public partial class DataGridColumnInfo
	{
		public enum DataGridColumnInfoType
		{
			Data,
			Calculation
		}

		public DataGridColumnInfoType ColumnType { get; set; }
		public string SubtotalExpression { get; set; }
		public string SubtotalFormat { get; set; }
		public string GroupPreSubtotalExpression { get; set; }
		public string GroupPreSubtotalFormat { get; set; }
		public string GroupPostSubtotalExpression { get; set; }
		public string GroupPostSubtotalFormat { get; set; }
		public bool IsSumColumn { get; set; }
		public bool IsAverageColumn { get; set; }
		public bool IsMaxColumn { get; set; }
		public bool IsMinColumn { get; set; }
		public bool IsCountColumn { get; set; }
		public bool IsStdDevColumn { get; set; }
		public bool IsCorrelationColumn { get; set; }
		public bool IsAppendStringColumn { get; set; }
		public bool IsIntersectColumn { get; set; }
		public bool IsDbSummary { get; set; }
		public bool IsDbCalculation { get; set; }
		public bool IsPostSummaryColumn { get; set; }
		public bool UsePreviousReportDataExpression { get; set; }
		public object[] ColorCodingConditions { get; set; }
		public string EditorExpression { get; set; }
		public DataGridColumnInfo[] IntersectingSelectedItems { get; set; }
		public DataGridColumnInfo[] DbCalculationColumns { get; set; }
	}
}
