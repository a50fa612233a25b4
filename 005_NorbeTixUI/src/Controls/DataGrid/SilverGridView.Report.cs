using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;

namespace NorbeTix.UI.Controls.DataGrid
{
	/// <summary>
	/// What a report keeps of the grid's layout (filter texts, sorts, groups) and the group and
	/// selection commands it offers.
	/// </summary>
	public partial class SilverGridView
	{
		private readonly Dictionary<string, string> filterTexts = new Dictionary<string, string>();

		/// <summary>
		/// Raised when a mouse operation on the grid starts or ends (MouseOperationInProgress).
		/// </summary>
		public event EventHandler MouseOperationProgressChanged;

		private void RaiseMouseOperationProgressChanged()
		{
			if (MouseOperationProgressChanged != null)
				MouseOperationProgressChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// The text the column's rows are filtered by (SetFilter), or null.
		/// </summary>
		public string GetColumnFilterText(DataGridColumn column)
		{
			string path = column == null ? null : column.GetColumnFieldName();
			string text;
			return path != null && filterTexts.TryGetValue(path, out text) ? text : null;
		}

		/// <summary>
		/// The sorted fields in order (each column keeps its direction in its sorting order).
		/// </summary>
		public string[] SortByColumns
		{
			get
			{
				if (CollectionView == null)
					return new string[0];
				return CollectionView.SortDescriptions
					.Select(s => s.PropertyName)
					.ToArray();
			}
		}

		/// <summary>
		/// The number of rows the grid shows (after filtering).
		/// </summary>
		public int GridItemCount
		{
			get { return Grid == null ? 0 : Grid.Items.Count; }
		}

		public bool HasGroups
		{
			get { return GetGroups().Length > 0; }
		}

		/// <summary>
		/// Unfolds every group of rows the grid shows.
		/// </summary>
		public void ExpandGroups()
		{
			if (Grid == null)
				return;
			Grid.UpdateLayout();
			foreach (Expander expander in FindDescendants<Expander>(Grid))
				expander.IsExpanded = true;
		}

		/// <summary>
		/// Unselects every row.
		/// </summary>
		public void ResetSelection()
		{
			if (Grid == null)
				return;
			if (AllowMultipleSelection)
				Grid.UnselectAll();
			else
				Grid.SelectedItem = null;
		}
	}
}
