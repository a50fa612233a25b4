using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using NorbeTix.UI.Themes;
using WpfDataGrid = System.Windows.Controls.DataGrid;

namespace NorbeTix.UI.Controls.DataGrid
{
	/// <summary>
	/// The base of the client's data grids: wraps a DataGrid (Grid), shows DataSource through a
	/// collection view that can be grouped and sorted, keeps the selection (single or multiple,
	/// optionally hidden), and describes its columns as DataGridColumnInfo so their settings can be
	/// saved and applied again. Subclasses hook in through the virtual members.
	/// </summary>
	public partial class SilverGridView : ContentControl, INotifyPropertyChanged
	{
		private WpfDataGrid grid;
		private IEnumerable dataSource;
		private ICollectionView collectionView;
		private bool isInlineEditing;
		private bool allowMultipleSelection = true;
		private bool hideSelection;
		private bool mouseOperationInProgress;
		private string styleKey;

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raised when the user changed what the grid settings hold (column widths, order, sorting,
		/// grouping, splitters).
		/// </summary>
		public event EventHandler GridSettingsChanged;

		/// <summary>
		/// Raised after the selected items changed.
		/// </summary>
		public event EventHandler SelectionChanged;

		/// <summary>
		/// The wrapped grid. Setting it moves the grid events, the data and the settings to the new grid.
		/// </summary>
		public WpfDataGrid Grid
		{
			get { return grid; }
			set
			{
				if (grid == value)
					return;
				if (grid != null)
					UnsubscribeFromGridEvents(grid);
				grid = value;
				if (grid != null)
				{
					SubscribeToGridEvents(grid);
					// WPF's grid shows groups only through a group style: each group in an expander headed by its
					// value (ExpandGroups/CollapseGroups fold them).
					if (grid.GroupStyle.Count == 0)
					{
						FrameworkElementFactory expander = new FrameworkElementFactory(typeof(Expander));
						expander.SetBinding(HeaderedContentControl.HeaderProperty, new Binding("Name"));
						expander.SetValue(Expander.IsExpandedProperty, true);
						expander.AppendChild(new FrameworkElementFactory(typeof(ItemsPresenter)));
						Style container = new Style(typeof(GroupItem));
						container.Setters.Add(new Setter(Control.TemplateProperty, new ControlTemplate(typeof(GroupItem)) { VisualTree = expander }));
						grid.GroupStyle.Add(new GroupStyle { ContainerStyle = container });
					}
					grid.ItemsSource = collectionView;
					ApplySelectionMode();
					ApplyHideSelection();
					if (styleKey != null)
						UpdateStyleKey(styleKey);
				}
			}
		}

		/// <summary>
		/// The grid's columns (empty while there is no grid).
		/// </summary>
		public ObservableCollection<DataGridColumn> Columns
		{
			get { return grid != null ? grid.Columns : new ObservableCollection<DataGridColumn>(); }
		}

		/// <summary>
		/// The rows shown. The grid shows them through CollectionView.
		/// </summary>
		public virtual IEnumerable DataSource
		{
			get { return dataSource; }
			set
			{
				INotifyCollectionChanged oldView = collectionView as INotifyCollectionChanged;
				if (oldView != null)
					oldView.CollectionChanged -= OnViewCollectionChanged;
				dataSource = value;
				collectionView = value == null ? null : new ListCollectionView(value as IList ?? value.Cast<object>().ToList());
				INotifyCollectionChanged newView = collectionView as INotifyCollectionChanged;
				if (newView != null)
					newView.CollectionChanged += OnViewCollectionChanged;
				if (grid != null)
					grid.ItemsSource = collectionView;
				OnPropertyChanged("DataSource");
				OnPropertyChanged("CollectionView");
			}
		}

		/// <summary>
		/// The view over DataSource the grid shows (grouping and sorting live here).
		/// </summary>
		public ICollectionView CollectionView
		{
			get { return collectionView; }
		}

		public virtual bool IsInlineEditing
		{
			get { return isInlineEditing; }
			set
			{
				if (isInlineEditing == value)
					return;
				isInlineEditing = value;
				if (grid != null)
					grid.IsReadOnly = !value;
				OnPropertyChanged("IsInlineEditing");
			}
		}

		public bool AllowMultipleSelection
		{
			get { return allowMultipleSelection; }
			set
			{
				allowMultipleSelection = value;
				ApplySelectionMode();
				OnPropertyChanged("AllowMultipleSelection");
			}
		}

		/// <summary>
		/// When set, selected rows are not highlighted.
		/// </summary>
		public bool HideSelection
		{
			get { return hideSelection; }
			set
			{
				hideSelection = value;
				ApplyHideSelection();
				OnPropertyChanged("HideSelection");
			}
		}

		/// <summary>
		/// True between a mouse press on the grid and its release.
		/// </summary>
		public bool MouseOperationInProgress
		{
			get { return mouseOperationInProgress; }
		}

		public object SelectedItem
		{
			get { return grid != null ? grid.SelectedItem : null; }
			set
			{
				if (grid != null)
					grid.SelectedItem = value;
			}
		}

		public IList SelectedItems
		{
			get { return grid != null ? grid.SelectedItems : (IList)new object[0]; }
		}

		public T GetSelectedItem<T>() where T : class
		{
			return SelectedItem as T;
		}

		public T[] GetSelectedItems<T>() where T : class
		{
			return SelectedItems.OfType<T>().ToArray();
		}

		/// <summary>
		/// Prepares the grid for a new set of columns: the old ones and the grouping are dropped.
		/// </summary>
		public virtual void InitializeGrid()
		{
			if (grid != null)
			{
				grid.Columns.Clear();
				grid.AutoGenerateColumns = false;
				grid.IsReadOnly = !IsInlineEditing;
			}
			if (collectionView != null)
				collectionView.GroupDescriptions.Clear();
		}

		/// <summary>
		/// Holds the view's refreshes back until the returned object is disposed.
		/// </summary>
		public IDisposable DeferRefresh()
		{
			return collectionView != null ? collectionView.DeferRefresh() : new EmptyDisposable();
		}

		/// <summary>
		/// Groups the rows by the property path (added after the current groups).
		/// </summary>
		public void SetGroup(string propertyPath)
		{
			if (collectionView == null || string.IsNullOrEmpty(propertyPath))
				return;
			if (collectionView.GroupDescriptions.OfType<PropertyGroupDescription>().Any(g => g.PropertyName == propertyPath))
				return;
			collectionView.GroupDescriptions.Add(new PropertyGroupDescription(propertyPath));
			OnGroupingChanged();
		}

		public void RemoveGroup(string propertyPath)
		{
			if (collectionView == null)
				return;
			PropertyGroupDescription group = collectionView.GroupDescriptions.OfType<PropertyGroupDescription>().FirstOrDefault(g => g.PropertyName == propertyPath);
			if (group == null)
				return;
			collectionView.GroupDescriptions.Remove(group);
			OnGroupingChanged();
		}

		/// <summary>
		/// The property paths the rows are grouped by, outermost first.
		/// </summary>
		public string[] GetGroups()
		{
			if (collectionView == null)
				return new string[0];
			return collectionView.GroupDescriptions.OfType<PropertyGroupDescription>().Select(g => g.PropertyName).ToArray();
		}

		public void SetFocus()
		{
			if (grid != null)
				grid.Focus();
			else
				Focus();
		}

		public virtual bool CanFilter(DataGridColumn column)
		{
			return false;
		}

		public virtual bool CanEdit(DataGridColumn column)
		{
			return false;
		}

		public virtual bool CanGroup(DataGridColumn column)
		{
			return column != null && !string.IsNullOrEmpty(column.SortMemberPath);
		}

		public virtual void EditColumn(DataGridColumn column)
		{
		}

		public virtual void DeleteColumn(DataGridColumn column)
		{
			if (column != null && grid != null)
			{
				grid.Columns.Remove(column);
				RaiseGridSettingsChanged();
			}
		}

		/// <summary>
		/// The settings of every column, in display order.
		/// </summary>
		public DataGridColumnInfo[] GetColumnsInfo()
		{
			return Columns.OrderBy(c => c.DisplayIndex).Select(GetDataGridColumnInfo).ToArray();
		}

		/// <summary>
		/// Applies saved settings to the columns with the same binding path.
		/// </summary>
		public void ApplyColumnsInfo(IEnumerable<DataGridColumnInfo> infos)
		{
			if (infos == null)
				return;
			foreach (DataGridColumnInfo info in infos)
			{
				DataGridColumn column = Columns.FirstOrDefault(c => c.GetColumnFieldName() == info.BindingPath);
				if (column != null)
					ApplyDataGridColumnInfo(column, info);
			}
		}

		protected virtual DataGridColumnInfo GetDataGridColumnInfo(DataGridColumn column)
		{
			return new DataGridColumnInfo
			{
				BindingPath = column.GetColumnFieldName(),
				Header = column.Header,
				Title = column.Header == null ? null : column.Header.ToString(),
				Width = column.ActualWidth > 0 ? column.ActualWidth : column.Width.Value,
				DisplayIndex = column.DisplayIndex,
				IsVisible = column.Visibility == Visibility.Visible,
				IsHidden = column.Visibility != Visibility.Visible,
				CanUserSort = column.CanUserSort,
				SortOrder = column.SortDirection
			};
		}

		protected virtual void ApplyDataGridColumnInfo(DataGridColumn column, DataGridColumnInfo columnInfo)
		{
			if (column == null || columnInfo == null)
				return;
			if (columnInfo.Width > 0)
				column.Width = new DataGridLength(columnInfo.Width);
			if (columnInfo.DisplayIndex >= 0 && grid != null && columnInfo.DisplayIndex < grid.Columns.Count)
				column.DisplayIndex = columnInfo.DisplayIndex;
			column.Visibility = columnInfo.IsVisible && !columnInfo.IsHidden ? Visibility.Visible : Visibility.Collapsed;
			column.CanUserSort = columnInfo.CanUserSort;
			column.SortDirection = columnInfo.SortOrder;
		}

		/// <summary>
		/// Sets the theme style key of the grid.
		/// </summary>
		public string StyleKey
		{
			get { return styleKey; }
			set
			{
				styleKey = value;
				UpdateStyleKey(value);
			}
		}

		/// <summary>
		/// The grid's cell style as the theme sets it; subclasses switch back to it after using another one.
		/// </summary>
		protected Style defaultCellStyle;

		protected virtual void UpdateStyleKey(string styleKey)
		{
			if (grid != null)
			{
				ThemeManager.SetStyleKey(grid, styleKey);
				defaultCellStyle = grid.CellStyle;
			}
		}

		protected virtual void SubscribeToGridEvents(WpfDataGrid grid)
		{
			grid.SelectionChanged += OnGridSelectionChanged;
			grid.PreviewMouseLeftButtonDown += OnGridMouseLeftButtonDown;
			grid.PreviewMouseLeftButtonUp += OnGridMouseLeftButtonUp;
			grid.PreviewKeyDown += OnGridKeyDown;
			grid.Unloaded += OnGridUnloaded;
			grid.ColumnReordered += OnGridColumnChanged;
			grid.Sorting += OnGridSorting;
		}

		protected virtual void UnsubscribeFromGridEvents(WpfDataGrid grid)
		{
			grid.SelectionChanged -= OnGridSelectionChanged;
			grid.PreviewMouseLeftButtonDown -= OnGridMouseLeftButtonDown;
			grid.PreviewMouseLeftButtonUp -= OnGridMouseLeftButtonUp;
			grid.PreviewKeyDown -= OnGridKeyDown;
			grid.Unloaded -= OnGridUnloaded;
			grid.ColumnReordered -= OnGridColumnChanged;
			grid.Sorting -= OnGridSorting;
		}

		protected virtual void OnViewCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
		}

		protected virtual void OnGroupingChanged()
		{
			OnPropertyChanged("HasGroups");
			RaiseGridSettingsChanged();
		}

		/// <summary>
		/// Handles a left press on the grid; true when handled (the grid then leaves it alone).
		/// </summary>
		protected virtual bool HandleMouseLeftButtonDown(MouseButtonEventArgs args)
		{
			return false;
		}

		protected virtual bool HandleMouseLeftButtonUp(MouseButtonEventArgs args)
		{
			return false;
		}

		protected virtual void HandleKeyDown(KeyEventArgs e)
		{
		}

		/// <summary>
		/// Called when the selected items changed.
		/// </summary>
		protected virtual void HandleItemsSelection()
		{
			EventHandler handler = SelectionChanged;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		protected virtual void OnGridUnloaded(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// The column whose cell or header is under the mouse, or null.
		/// </summary>
		protected DataGridColumn GetDataGridColumnForMouse(MouseEventArgs args)
		{
			DependencyObject source = args == null ? null : args.OriginalSource as DependencyObject;
			for (DependencyObject current = source; current != null; current = GetParent(current))
			{
				DataGridCell cell = current as DataGridCell;
				if (cell != null)
					return cell.Column;
				System.Windows.Controls.Primitives.DataGridColumnHeader header = current as System.Windows.Controls.Primitives.DataGridColumnHeader;
				if (header != null)
					return header.Column;
			}
			return null;
		}

		/// <summary>
		/// The row under the mouse, or null.
		/// </summary>
		protected DataGridRow GetDataGridRowForMouse(MouseEventArgs args)
		{
			DependencyObject source = args == null ? null : args.OriginalSource as DependencyObject;
			for (DependencyObject current = source; current != null; current = GetParent(current))
			{
				DataGridRow row = current as DataGridRow;
				if (row != null)
					return row;
			}
			return null;
		}

		protected void RaiseGridSettingsChanged()
		{
			EventHandler handler = GridSettingsChanged;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		protected void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}

		private static DependencyObject GetParent(DependencyObject current)
		{
			return current is Visual || current is System.Windows.Media.Media3D.Visual3D
				? VisualTreeHelper.GetParent(current)
				: LogicalTreeHelper.GetParent(current);
		}

		private void ApplySelectionMode()
		{
			if (grid != null)
				grid.SelectionMode = allowMultipleSelection ? DataGridSelectionMode.Extended : DataGridSelectionMode.Single;
		}

		private void ApplyHideSelection()
		{
			if (grid == null)
				return;
			if (hideSelection)
			{
				grid.Resources[SystemColors.HighlightBrushKey] = Brushes.Transparent;
				grid.Resources[SystemColors.InactiveSelectionHighlightBrushKey] = Brushes.Transparent;
				grid.Resources[SystemColors.HighlightTextBrushKey] = SystemColors.ControlTextBrush;
			}
			else
			{
				grid.Resources.Remove(SystemColors.HighlightBrushKey);
				grid.Resources.Remove(SystemColors.InactiveSelectionHighlightBrushKey);
				grid.Resources.Remove(SystemColors.HighlightTextBrushKey);
			}
		}

		private void OnGridSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// A cell editor's selection (e.g. a drop-down's) bubbles here on WPF; only rows count.
			if (e.OriginalSource != this.grid)
				return;
			foreach (SilverDataGridItem item in e.RemovedItems.OfType<SilverDataGridItem>())
				item.IsSelected = false;
			foreach (SilverDataGridItem item in e.AddedItems.OfType<SilverDataGridItem>())
				item.IsSelected = true;
			HandleItemsSelection();
		}

		private void OnGridMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			mouseOperationInProgress = true;
			RaiseMouseOperationProgressChanged();
			if (HandleMouseLeftButtonDown(e))
				e.Handled = true;
		}

		private void OnGridMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			mouseOperationInProgress = false;
			RaiseMouseOperationProgressChanged();
			if (HandleMouseLeftButtonUp(e))
				e.Handled = true;
		}

		private void OnGridKeyDown(object sender, KeyEventArgs e)
		{
			HandleKeyDown(e);
		}

		private void OnGridColumnChanged(object sender, DataGridColumnEventArgs e)
		{
			RaiseGridSettingsChanged();
		}

		private void OnGridSorting(object sender, DataGridSortingEventArgs e)
		{
			// The grid sorts after this handler; the settings are read once it has.
			Dispatcher.BeginInvoke(new Action(RaiseGridSettingsChanged));
		}

		private sealed class EmptyDisposable : IDisposable
		{
			public void Dispose()
			{
			}
		}
	}
}
