using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace NorbeTix.UI.Controls.DataGrid
{
	/// <summary>
	/// A column of check boxes that select their rows (bound to the row's IsSelected); it shows no
	/// field, so it is no report column.
	/// </summary>
	public class SelectorColumn : DataGridTemplateColumn
	{
		public SelectorColumn()
		{
			this.CanUserSort = false;
			this.CanUserReorder = false;
			this.CanUserResize = false;
			this.Width = new DataGridLength(28);
			FrameworkElementFactory check = new FrameworkElementFactory(typeof(CheckBox));
			check.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);
			check.SetBinding(ToggleButton_IsChecked, new Binding("IsSelected")
			{
				RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DataGridRow), 1),
				Mode = BindingMode.TwoWay
			});
			this.CellTemplate = new DataTemplate { VisualTree = check };
		}

		private static readonly DependencyProperty ToggleButton_IsChecked = System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty;
	}
}
