/*
 * Read-only DataGrid column that shows each cell's bound value through the DataTemplate held in
 * Template. GenerateElement builds a ContentPresenter bound to the column's Binding and Template.
 * It tags the cell with the field name and ties the cell's IsEnabled to the bound value. When the
 * presenter loads, it hooks clicks on action elements inside the template and hooks size changes.
 * The owning grid is found by walking visual ancestors and is cached in owner, which both handlers
 * share. With automatic row height (RowHeight NaN), size changes force the row to re-measure.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using NorbeTix.UI.Controls.DataGrid;
using NorbeTix.UI.XamlConverters;

namespace Welnotec.Controls.ReportDesigner;

/// <summary>
/// A column that doesn't support editing and supports xaml templating
/// </summary>
public class ReportCustomColumn : DataGridBoundColumn, ISilverDataGridColumn
{
	/// <summary>
	/// Found lazily from the visual tree by the first presenter that loads or resizes, then reused
	/// by both handlers; it is separate from the Owner property.
	/// </summary>
	private DataGrid owner;

	protected DataTemplate dataTemplate;

	public string FullTypeName { get; set; }

	public bool CanUserGroup { get; set; }

	public bool CanUserFilter { get; set; }

	public bool CanUserEdit { get; set; }

	public bool IsInDesignTool { get; set; }

	/// <summary>
	/// Explicit interface implementation that exposes the base CanUserSort through
	/// ISilverDataGridColumn.
	/// </summary>
	bool ISilverDataGridColumn.CanUserSort
	{
		get
		{
			return base.CanUserSort;
		}
	}

	protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
	{
		ContentPresenter contentPresenter = new ContentPresenter();
		contentPresenter.SetBinding(ContentPresenter.ContentProperty, base.Binding);
		// ContentTemplate is bound to this column's Template rather than copied, so assigning
		// Template later also updates cells that were already generated.
		contentPresenter.SetBinding(ContentPresenter.ContentTemplateProperty, new Binding
		{
			Source = this,
			Path = new PropertyPath("Template", new object[0])
		});
		
		// A binding without a path leaves the field name null.
		cell.SetValue(ReportColumn.FieldNameProperty, this.Binding.Path?.Path);
		
		if (this.Binding.Path != null && this.Binding.Path.Path != null) {
			// The cell is enabled only when the bound value converts to true, so a cell can be
			// disabled from its own data.
			// Source is copied only when the column binding has one; an explicit null Source would
			// bind to null instead of the row.
			Binding enabledBinding = new Binding() { Path = Binding.Path, Converter = new ObjectToBooleanConverter() };
			if (Binding.Source != null)
				enabledBinding.Source = Binding.Source;
			cell.SetBinding(Control.IsEnabledProperty, enabledBinding);
		}
		
		// Handlers wait for Loaded because the template's visual descendants and the ancestor grid
		// exist only once the presenter is in the visual tree.
		contentPresenter.Loaded += OnViewElementLoaded;
		
		return contentPresenter;
	}

	protected void OnViewElementLoaded(object sender, RoutedEventArgs e)
	{
		ContentPresenter contentPresenter = sender as ContentPresenter;
		if (contentPresenter == null)
		{
			return;
		}
		foreach (ReportColumnActionElement item in contentPresenter.GetVisualDescendants().OfType<ReportColumnActionElement>())
		{
			// Removing before adding keeps a single handler per element if Loaded fires again for
			// the same presenter.
			item.Click -= OnActionElementClick;
			item.Click += OnActionElementClick;
		}
		contentPresenter.SizeChanged -= OnPresenterSizeChanged;
		contentPresenter.SizeChanged += OnPresenterSizeChanged;
		if (owner == null)
		{
			owner = contentPresenter.GetVisualAncestors().FirstOrDefault((DependencyObject element) => element is DataGrid) as DataGrid;
		}
		// The remaining layout work applies only to grids with automatic row height (NaN); a fixed
		// RowHeight or no grid found stops here.
		if (owner == null || !double.IsNaN(owner.RowHeight))
		{
			return;
		}
		DataGridRow rowContainingElement = DataGridRow.GetRowContainingElement(sender as FrameworkElement);
		DataGridCell dataGridCell = contentPresenter.GetVisualAncestors().FirstOrDefault((DependencyObject element) => element is DataGridCell) as DataGridCell;
		// With more than one column, the cell stretches vertically so it fills a row made taller
		// by a neighbouring cell.
		if (owner.Columns.Count > 1)
		{
			dataGridCell.VerticalAlignment = VerticalAlignment.Stretch;
		}
	}

	private void OnPresenterSizeChanged(object sender, SizeChangedEventArgs e)
	{
		FrameworkElement frameworkElement = sender as FrameworkElement;
		if (frameworkElement == null)
		{
			return;
		}
		if (owner == null)
		{
			owner = frameworkElement.GetVisualAncestors().FirstOrDefault((DependencyObject element) => element is DataGrid) as DataGrid;
		}
		if (owner != null && double.IsNaN(owner.RowHeight))
		{
			DataGridRow rowContainingElement = DataGridRow.GetRowContainingElement(sender as FrameworkElement);
			DataGridCell dataGridCell = frameworkElement.GetVisualAncestors().FirstOrDefault((DependencyObject element) => element is DataGridCell) as DataGridCell;
			// Heights differ when the content grew or shrank. Setting RowHeight to 0 and measuring
			// the row forces it to recompute its size. The finally block restores automatic height
			// (NaN) even if measuring throws.
			if (dataGridCell.ActualHeight != rowContainingElement.ActualHeight)
			{
				try
				{
					owner.RowHeight = 0.0;
					rowContainingElement.InvalidateMeasure();
					rowContainingElement.Measure(rowContainingElement.DesiredSize);
				}
				finally
				{
					owner.RowHeight = double.NaN;
				}
			}
		}
	}

	private void OnActionElementClick(object sender, RoutedEventArgs e)
	{
		if (!(sender is ReportColumnActionElement reportColumnActionElement))
		{
			return;
		}
		// The action gets the row's field value when the data item has a field named by the
		// binding path; otherwise it gets the whole data item, as it does when the item is null.
		object dataItem = reportColumnActionElement.DataContext;
		if (dataItem != null && dataItem.FieldExists(base.Binding.Path.Path))
		{
			dataItem = dataItem.GetValue(base.Binding.Path.Path);
		}
		reportColumnActionElement.RunAction(dataItem);
	}

	protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
	{
		// This column doesn't support editing, so return null
		return null;
	}

	protected override object PrepareCellForEdit(FrameworkElement editingElement, RoutedEventArgs editingEventArgs)
	{
		// This column doesn't support editing, so return null
		return null;
	}

	/// <summary>
	/// The setter raises a change notification for "Template", which the ContentTemplate binding
	/// made in GenerateElement observes.
	/// </summary>
	public DataTemplate Template
	{
		get
		{
			return dataTemplate;
		}
		set
		{
			dataTemplate = value;
			NotifyPropertyChanged("Template");
		}
	}

	public DataGrid Owner { get; set; }
}
