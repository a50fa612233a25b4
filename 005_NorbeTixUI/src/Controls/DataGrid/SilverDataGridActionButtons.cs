using System.Windows.Controls;
using SortOrder = DecisionsFramework.Design.Report.SortOrder;

namespace NorbeTix.UI.Controls.DataGrid
{
	/// <summary>
	/// A column header's sort button: shows the column's SortOrder (none, ascending, descending),
	/// or, as a preview, the order a click would give.
	/// </summary>
	public class SilverDataGridSortActionButton : Button
	{
		private SortOrder sortOrder = SortOrder.None;

		public SilverDataGridSortActionButton()
		{
			ShowCurrentState();
		}

		public SortOrder SortOrder
		{
			get { return sortOrder; }
			set
			{
				sortOrder = value;
				ShowCurrentState();
			}
		}

		public void ShowCurrentState()
		{
			Show(sortOrder);
		}

		/// <summary>
		/// Shows the order the next click gives: none, then ascending, then descending.
		/// </summary>
		public void ShowNextState()
		{
			Show(sortOrder == SortOrder.Ascending ? SortOrder.Descending : sortOrder == SortOrder.Descending ? SortOrder.None : SortOrder.Ascending);
		}

		private void Show(SortOrder order)
		{
			Content = order == SortOrder.Ascending ? "\u25B2" : order == SortOrder.Descending ? "\u25BC" : "\u2195";
			ToolTip = order == SortOrder.Ascending ? "Sorted ascending" : order == SortOrder.Descending ? "Sorted descending" : "Not sorted";
		}
	}

	/// <summary>
	/// A column header's group button: shows whether the rows are grouped by the column, or, as a
	/// preview, the state a click would give.
	/// </summary>
	public class SilverDataGridGroupActionButton : Button
	{
		private bool isGrouped;

		public SilverDataGridGroupActionButton()
		{
			ShowCurrentState();
		}

		public bool IsGrouped
		{
			get { return isGrouped; }
			set
			{
				isGrouped = value;
				ShowCurrentState();
			}
		}

		public void ShowCurrentState()
		{
			Show(isGrouped);
		}

		public void ShowNextState()
		{
			Show(!isGrouped);
		}

		private void Show(bool grouped)
		{
			Content = grouped ? "\u229F" : "\u229E";
			ToolTip = grouped ? "Grouped by this column" : "Not grouped";
		}
	}
}
