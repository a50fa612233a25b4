using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using DecisionsFramework.ServiceLayer.Services.Theme;

namespace NorbeTix.UI.Themes
{
	/// <summary>
	/// The images of the theme being edited: the picked image is shown as the named theme loads
	/// it, and its id (the image the theme points at) is edited in place in the theme data.
	/// </summary>
	public class ImagesPanel : ContentControl
	{
		private readonly ListBox list = new ListBox { MaxHeight = 300, DisplayMemberPath = "Name" };
		private readonly Image preview = new Image { MaxHeight = 64, MaxWidth = 64, HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(2) };
		private string themeName;

		public ImagesPanel()
		{
			StackPanel editor = new StackPanel { Margin = new Thickness(0, 4, 0, 0) };
			editor.SetBinding(FrameworkElement.DataContextProperty, new Binding("SelectedItem") { Source = this.list });
			editor.Children.Add(FontsPanel.Field("Image", "Id", new TextBox()));
			editor.Children.Add(this.preview);
			this.list.SelectionChanged += (s, e) => this.ShowPreview(this.list.SelectedItem as ThemeImage);
			StackPanel panel = new StackPanel();
			panel.Children.Add(this.list);
			panel.Children.Add(editor);
			this.Content = panel;
		}

		public void SetEditorContext(ThemeEditorContext context, string themeName)
		{
			this.themeName = themeName;
			this.list.ItemsSource = context == null ? null : context.Images.OrderBy(i => i.Name).ToList();
		}

		private void ShowPreview(ThemeImage image)
		{
			object resource = image == null || this.themeName == null ? null : ThemeDefinition.GetResource<object>(this.themeName, image.Name);
			if (resource is string)
				resource = new BitmapImage(new Uri((string)resource, UriKind.RelativeOrAbsolute));
			this.preview.Source = resource as BitmapSource;
		}
	}
}
