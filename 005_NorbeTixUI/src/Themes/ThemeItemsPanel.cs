using System;
using System.Collections;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Utilities;

namespace NorbeTix.UI.Themes
{
	/// <summary>
	/// A list of the colors or gradients of a theme being edited, each shown as a swatch with its
	/// name. The panel takes its EditorContext from the window holding it (the theme editor's
	/// EditorContext, bound when the panel is shown) unless it is given one.
	/// ShowSelectedItemOptions tells the window whether to offer edit and delete for the selected
	/// item.
	/// </summary>
	public abstract class ThemeItemsPanel : ContentControl
	{
		public static readonly DependencyProperty EditorContextProperty = DependencyProperty.Register("EditorContext", typeof(ThemeEditorContext), typeof(ThemeItemsPanel), new PropertyMetadata(null, OnEditorContextChanged));

		protected ThemeItemsPanel()
		{
			this.ItemList = new ListBox { MaxHeight = 400 };
			FrameworkElementFactory row = new FrameworkElementFactory(typeof(StackPanel));
			row.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
			FrameworkElementFactory swatch = new FrameworkElementFactory(typeof(Border));
			swatch.SetValue(FrameworkElement.WidthProperty, 40.0);
			swatch.SetValue(FrameworkElement.HeightProperty, 16.0);
			swatch.SetValue(FrameworkElement.MarginProperty, new Thickness(2));
			swatch.SetBinding(Border.BackgroundProperty, new Binding("DesignerColor") { Converter = new DesignerColorBrushConverter() });
			FrameworkElementFactory name = new FrameworkElementFactory(typeof(TextBlock));
			name.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
			name.SetBinding(TextBlock.TextProperty, new Binding("Name"));
			row.AppendChild(swatch);
			row.AppendChild(name);
			this.ItemList.ItemTemplate = new DataTemplate { VisualTree = row };
			this.Content = this.ItemList;
			this.ShowSelectedItemOptions = true;
			BindingOperations.SetBinding(this, EditorContextProperty, new Binding("EditorContext") { RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(SilverChildWindow), 1) });
		}

		protected ListBox ItemList { get; private set; }

		public bool ShowSelectedItemOptions { get; set; }

		public ThemeEditorContext EditorContext
		{
			get { return (ThemeEditorContext)this.GetValue(EditorContextProperty); }
			set { this.SetValue(EditorContextProperty, value); }
		}

		/// <summary>
		/// The items of the context this panel lists.
		/// </summary>
		protected abstract IEnumerable GetItems(ThemeEditorContext context);

		private static void OnEditorContextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ThemeItemsPanel panel = (ThemeItemsPanel)d;
			ThemeEditorContext context = e.NewValue as ThemeEditorContext;
			panel.ItemList.ItemsSource = context == null ? null : panel.GetItems(context);
		}

		private sealed class DesignerColorBrushConverter : IValueConverter
		{
			public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
			{
				DesignerColor color = value as DesignerColor;
				return color == null ? null : color.GetBrush();
			}

			public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
			{
				throw new NotSupportedException();
			}
		}
	}

	/// <summary>
	/// The colors of the theme being edited.
	/// </summary>
	public class ColorsPanel : ThemeItemsPanel
	{
		public ListBox ColorList { get { return this.ItemList; } }

		protected override IEnumerable GetItems(ThemeEditorContext context)
		{
			return context.Colors;
		}
	}

	/// <summary>
	/// The gradients of the theme being edited.
	/// </summary>
	public class GradientsPanel : ThemeItemsPanel
	{
		public ListBox GradientList { get { return this.ItemList; } }

		protected override IEnumerable GetItems(ThemeEditorContext context)
		{
			return context.Gradients;
		}
	}
}
