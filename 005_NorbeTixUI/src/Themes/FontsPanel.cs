/*
 * Shows the theme's fonts sorted by name in a list. Below it is an editor whose DataContext
 * follows the list's SelectedItem, so its text boxes and check boxes edit whichever font is
 * picked. Field builds each labeled text row.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using DecisionsFramework.ServiceLayer.Services.Theme;

namespace NorbeTix.UI.Themes
{
	/// <summary>
	/// The fonts of the theme being edited: the picked font's family, size, weight and style are
	/// edited in place in the theme data.
	/// </summary>
	public class FontsPanel : ContentControl
	{
		private readonly ListBox list = new ListBox { MaxHeight = 300, DisplayMemberPath = "Name" };

		public FontsPanel()
		{
			StackPanel editor = new StackPanel { Margin = new Thickness(0, 4, 0, 0) };
			// Because DataContext is bound to SelectedItem, every child binding moves to the new
			// font when the pick changes. With nothing picked the fields have no source.
			editor.SetBinding(FrameworkElement.DataContextProperty, new Binding("SelectedItem") { Source = this.list });
			editor.Children.Add(Field("Font", "FontName", new TextBox()));
			editor.Children.Add(Field("Size", "Size", new TextBox()));
			CheckBox bold = new CheckBox { Content = "Bold", Margin = new Thickness(2) };
			bold.SetBinding(CheckBox.IsCheckedProperty, new Binding("Bold") { Mode = BindingMode.TwoWay });
			editor.Children.Add(bold);
			CheckBox italic = new CheckBox { Content = "Italic", Margin = new Thickness(2) };
			italic.SetBinding(CheckBox.IsCheckedProperty, new Binding("Italic") { Mode = BindingMode.TwoWay });
			editor.Children.Add(italic);
			StackPanel panel = new StackPanel();
			panel.Children.Add(this.list);
			panel.Children.Add(editor);
			this.Content = panel;
		}

		public void SetEditorContext(ThemeEditorContext context)
		{
			// A null context clears the list, which also clears the editor's DataContext through
			// the SelectedItem binding.
			this.list.ItemsSource = context == null ? null : context.Fonts.OrderBy(f => f.Name).ToList();
		}

		internal static FrameworkElement Field(string label, string path, TextBox box)
		{
			box.Margin = new Thickness(2);
			box.Width = 200;
			// The PropertyChanged trigger pushes each keystroke to the font. The ConstantsPanel
			// rows write only when their box loses focus.
			box.SetBinding(TextBox.TextProperty, new Binding(path) { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
			StackPanel row = new StackPanel { Orientation = Orientation.Horizontal };
			row.Children.Add(new TextBlock { Text = label, Width = 60, VerticalAlignment = VerticalAlignment.Center });
			row.Children.Add(box);
			return row;
		}
	}
}
