/*
 * Lists the theme's default constants sorted by name. Each row shows the name and a text box
 * two-way bound to that entry's Value, so edits are written back through the binding to the listed
 * entries.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace NorbeTix.UI.Themes
{
	/// <summary>
	/// The constants (numeric defaults) of the theme being edited; each value is edited in place
	/// in the theme data.
	/// </summary>
	public class ConstantsPanel : ContentControl
	{
		private readonly ListBox list = new ListBox { MaxHeight = 400 };

		public ConstantsPanel()
		{
			FrameworkElementFactory row = new FrameworkElementFactory(typeof(StackPanel));
			row.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
			FrameworkElementFactory name = new FrameworkElementFactory(typeof(TextBlock));
			name.SetValue(FrameworkElement.WidthProperty, 200.0);
			name.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
			name.SetBinding(TextBlock.TextProperty, new Binding("Name"));
			FrameworkElementFactory value = new FrameworkElementFactory(typeof(TextBox));
			value.SetValue(FrameworkElement.WidthProperty, 80.0);
			// TwoWay with TextBox.Text's default trigger, so the typed value is written back when
			// the box loses focus, not on each keystroke.
			value.SetBinding(TextBox.TextProperty, new Binding("Value") { Mode = BindingMode.TwoWay });
			row.AppendChild(name);
			row.AppendChild(value);
			this.list.ItemTemplate = new DataTemplate { VisualTree = row };
			this.Content = this.list;
		}

		public void SetEditorContext(ThemeEditorContext context)
		{
			// ToList fixes the sorted order in a new list, so entries added to Defaults later
			// appear only after this is called again. A null context empties the list.
			this.list.ItemsSource = context == null ? null : context.Defaults.OrderBy(d => d.Name).ToList();
		}
	}
}
