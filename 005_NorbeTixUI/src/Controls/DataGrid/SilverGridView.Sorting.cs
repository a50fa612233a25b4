using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using SortOrder = DecisionsFramework.Design.Report.SortOrder;

namespace NorbeTix.UI.Controls.DataGrid
{
	/// <summary>
	/// Sorting, filtering and grouping of the rows by column path, and the lookups from grid
	/// elements to rows and columns.
	/// </summary>
	public partial class SilverGridView
	{
		private readonly Dictionary<string, Predicate<object>> filters = new Dictionary<string, Predicate<object>>();
		private readonly List<Predicate<object>> rowFilters = new List<Predicate<object>>();

		/// <summary>
		/// Called after the user changed the layout in a way that needs the data reloaded.
		/// </summary>
		public Action RefreshCallback { get; set; }

		/// <summary>
		/// The index of the selected row in the view, or -1.
		/// </summary>
		public int SelectedIndex
		{
			get { return Grid != null ? Grid.SelectedIndex : -1; }
			set
			{
				if (Grid != null)
					Grid.SelectedIndex = value;
			}
		}

		/// <summary>
		/// The theme style key of the wrapped grid (same as StyleKey).
		/// </summary>
		public string GridStyleKey
		{
			get { return StyleKey; }
			set { StyleKey = value; }
		}

		/// <summary>
		/// Selects every row (with multiple selection allowed).
		/// </summary>
		public void SelectAll()
		{
			if (Grid != null && AllowMultipleSelection)
				Grid.SelectAll();
		}

		public int ColumnCount
		{
			get { return Columns.Count; }
		}

		/// <summary>
		/// The property paths the rows are grouped by, outermost first.
		/// </summary>
		public string[] GroupByColumns
		{
			get { return GetGroups(); }
		}

		/// <summary>
		/// Sorts the rows by the path (after the sorts already set); Unknown or None removes the
		/// path's sort.
		/// </summary>
		public void SetSort(string path, SortOrder order)
		{
			if (CollectionView == null || string.IsNullOrEmpty(path))
				return;
			SortDescriptionCollection sorts = CollectionView.SortDescriptions;
			for (int i = sorts.Count - 1; i >= 0; i--)
				if (sorts[i].PropertyName == path)
					sorts.RemoveAt(i);
			if (order == SortOrder.Ascending || order == SortOrder.Descending)
				sorts.Add(new SortDescription(path, order == SortOrder.Ascending ? ListSortDirection.Ascending : ListSortDirection.Descending));
			foreach (DataGridColumn column in Columns.Where(c => c.GetColumnFieldName() == path))
				column.SortDirection = order == SortOrder.Ascending ? ListSortDirection.Ascending : order == SortOrder.Descending ? ListSortDirection.Descending : (ListSortDirection?)null;
		}

		/// <summary>
		/// Shows only the rows whose value at the path, formatted with formatString when given,
		/// contains filterText (ignoring case); an empty text removes the path's filter.
		/// </summary>
		public void SetFilter(string path, string filterText, string formatString)
		{
			if (string.IsNullOrEmpty(path))
				return;
			if (string.IsNullOrEmpty(filterText))
				filterTexts.Remove(path);
			else
				filterTexts[path] = filterText;
			if (string.IsNullOrEmpty(filterText))
				filters.Remove(path);
			else
				filters[path] = item =>
				{
					object value = GetPathValue(item, path);
					string text = value == null ? string.Empty
						: !string.IsNullOrEmpty(formatString) && value is IFormattable ? ((IFormattable)value).ToString(formatString, CultureInfo.CurrentCulture)
						: Convert.ToString(value, CultureInfo.CurrentCulture);
					return text.IndexOf(filterText, StringComparison.CurrentCultureIgnoreCase) >= 0;
				};
			ApplyFilters();
		}

		/// <summary>
		/// Shows only the rows the predicate accepts, beside the column filters.
		/// </summary>
		public void SetFilter(Predicate<object> filter)
		{
			if (filter != null && !rowFilters.Contains(filter))
				rowFilters.Add(filter);
			ApplyFilters();
		}

		/// <summary>
		/// Takes back a predicate given to SetFilter.
		/// </summary>
		public void RemoveFilter(Predicate<object> filter)
		{
			rowFilters.Remove(filter);
			ApplyFilters();
		}

		private void ApplyFilters()
		{
			if (CollectionView != null && CollectionView.CanFilter)
				CollectionView.Filter = filters.Count == 0 && rowFilters.Count == 0 ? null
					: (Predicate<object>)(item => filters.Values.All(f => f(item)) && rowFilters.All(f => f(item)));
		}

		/// <summary>
		/// Folds every group of rows the grid shows.
		/// </summary>
		public void CollapseGroups()
		{
			if (Grid == null)
				return;
			// The group expanders exist once the grid is laid out (a fresh view has none yet).
			Grid.UpdateLayout();
			foreach (Expander expander in FindDescendants<Expander>(Grid))
				expander.IsExpanded = false;
		}

		/// <summary>
		/// The header of the column with the path, or the path itself when no column has it.
		/// </summary>
		public object GetColumnTitleByPath(string path)
		{
			DataGridColumn column = Columns.FirstOrDefault(c => c.GetColumnFieldName() == path);
			return column != null && column.Header != null ? column.Header : path;
		}

		/// <summary>
		/// Called by a cell's content when it got or lost the selection: the cell's row is then
		/// selected or unselected with it.
		/// </summary>
		public void CellSelectionChanged(DataGridCell cell, bool isSelected)
		{
			if (cell == null || Grid == null)
				return;
			object item = cell.DataContext;
			if (item == null)
				return;
			if (isSelected)
			{
				if (!AllowMultipleSelection)
					Grid.SelectedItem = item;
				else if (!Grid.SelectedItems.Contains(item))
					Grid.SelectedItems.Add(item);
			}
			else if (Grid.SelectedItems.Contains(item))
				Grid.SelectedItems.Remove(item);
		}

		public SortOrder GetColumnSortMode(DataGridColumn column)
		{
			string path = column.GetColumnFieldName();
			if (CollectionView != null && !string.IsNullOrEmpty(path))
				foreach (SortDescription sort in CollectionView.SortDescriptions)
					if (sort.PropertyName == path)
						return sort.Direction == ListSortDirection.Ascending ? SortOrder.Ascending : SortOrder.Descending;
			return SortOrder.Unknown;
		}

		/// <summary>
		/// The column's place among the groupings (0 outermost), or -1 when the rows are not grouped by it.
		/// </summary>
		protected int GetGroupOrder(DataGridColumn column)
		{
			return Array.IndexOf(GetGroups(), column.GetColumnFieldName());
		}

		/// <summary>
		/// The grid row that holds the element, or null.
		/// </summary>
		protected DataGridRow GetDataRowForElement(DependencyObject element)
		{
			for (DependencyObject current = element; current != null; current = current is Visual ? VisualTreeHelper.GetParent(current) : LogicalTreeHelper.GetParent(current))
			{
				DataGridRow row = current as DataGridRow;
				if (row != null)
					return row;
			}
			return null;
		}

		private static object GetPathValue(object item, string path)
		{
			object current = item;
			foreach (string part in path.Split('.'))
			{
				if (current == null)
					return null;
				PropertyInfo property = current.GetType().GetProperty(part);
				if (property == null)
					return null;
				current = property.GetValue(current, null);
			}
			return current;
		}

		private static IEnumerable<T> FindDescendants<T>(DependencyObject parent) where T : DependencyObject
		{
			int count = VisualTreeHelper.GetChildrenCount(parent);
			for (int i = 0; i < count; i++)
			{
				DependencyObject child = VisualTreeHelper.GetChild(parent, i);
				T found = child as T;
				if (found != null)
					yield return found;
				foreach (T descendant in FindDescendants<T>(child))
					yield return descendant;
			}
		}
	}

	/// <summary>
	/// The data path a grid column shows.
	/// </summary>
	public static class DataGridColumnExtenders
	{
		/// <summary>
		/// The path of the column's binding, or null when it has none.
		/// </summary>
		public static string GetPathFromBinding(this DataGridBoundColumn column)
		{
			Binding binding = column == null ? null : column.Binding as Binding;
			return binding != null && binding.Path != null ? binding.Path.Path : null;
		}

		/// <summary>
		/// The binding path of a bound column; null for other columns.
		/// </summary>
		public static string GetPathFromBinding(this DataGridColumn column)
		{
			DataGridBoundColumn bound = column as DataGridBoundColumn;
			return bound == null ? null : bound.GetPathFromBinding();
		}

		/// <summary>
		/// The field a column shows: its binding path, else its sort path.
		/// </summary>
		public static string GetColumnFieldName(this DataGridColumn column)
		{
			if (column == null)
				return null;
			string path = column is DataGridBoundColumn ? ((DataGridBoundColumn)column).GetPathFromBinding() : null;
			return string.IsNullOrEmpty(path) ? column.SortMemberPath : path;
		}
	}
}
