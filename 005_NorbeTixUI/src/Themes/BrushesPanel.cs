using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DecisionsFramework.ServiceLayer.Services.Theme;
using NorbeTix.UI.Utilities;

namespace NorbeTix.UI.Themes
{
	/// <summary>
	/// Picks one of the current theme's brushes. DesignerColor is the color of the picked brush;
	/// until one is picked it is the color last given to the panel (LastDesignerColor). With an
	/// editable context (the theme editor) the picked brush can be pointed at another color or
	/// gradient of the theme.
	/// </summary>
	public class BrushesPanel : ContentControl
	{
		private readonly ListBox list = new ListBox { MaxHeight = 250 };
		internal readonly BrushPropertiesEditor propertiesEditor = new BrushPropertiesEditor();
		private readonly ComboBox valueSelector = new ComboBox { Margin = new Thickness(2), Visibility = Visibility.Collapsed };
		private ThemeEditorContext context;

		public BrushesPanel()
		{
			this.list.SelectionChanged += (s, e) =>
			{
				SilverThemeBrush brush = this.list.SelectedItem is ListBoxItem ? ((ListBoxItem)this.list.SelectedItem).Tag as SilverThemeBrush : null;
				this.propertiesEditor.Brush = brush;
				this.valueSelector.SelectedItem = brush == null ? null : (brush.Color ?? brush.Gradient);
			};
			this.valueSelector.SelectionChanged += (s, e) =>
			{
				SilverThemeBrush brush = this.propertiesEditor.Brush;
				string value = this.valueSelector.SelectedItem as string;
				if (this.context == null || brush == null || value == null || value == (brush.Color ?? brush.Gradient))
					return;
				this.context.UpdateThemeBrush(brush, value);
				this.propertiesEditor.Brush = brush;
			};
			// Colors and gradients may have been added or removed since the list was filled.
			this.valueSelector.DropDownOpened += (s, e) => this.FillValues();
			StackPanel panel = new StackPanel();
			panel.Children.Add(this.list);
			panel.Children.Add(this.propertiesEditor);
			panel.Children.Add(this.valueSelector);
			this.Content = panel;
		}

		/// <summary>
		/// Lists the brushes of the theme in the context.
		/// </summary>
		public void SetEditorContext(ThemeEditorContext context)
		{
			this.context = context;
			this.list.Items.Clear();
			this.propertiesEditor.Brush = null;
			this.valueSelector.ItemsSource = null;
			this.valueSelector.Visibility = context == null || context.ReadOnly ? Visibility.Collapsed : Visibility.Visible;
			if (context == null)
				return;
			this.FillValues();
			foreach (SilverThemeBrush brush in context.Brushes.OrderBy(b => b.Category).ThenBy(b => b.Control).ThenBy(b => b.Property))
				this.list.Items.Add(new ListBoxItem { Content = string.Format("{0}.{1}.{2}", brush.Category, brush.Control, brush.Property), Tag = brush });
		}

		private void FillValues()
		{
			if (this.context == null)
				return;
			SilverThemeBrush brush = this.propertiesEditor.Brush;
			this.valueSelector.ItemsSource = this.context.Colors.Select(c => c.Name).Concat(this.context.Gradients.Select(g => g.Name)).ToList();
			this.valueSelector.SelectedItem = brush == null ? null : (brush.Color ?? brush.Gradient);
		}

		public DesignerColor LastDesignerColor { get; private set; }

		public DesignerColor DesignerColor
		{
			get { return this.propertiesEditor.Brush != null ? this.propertiesEditor.Brush.DesignerColor : this.LastDesignerColor; }
			set { this.LastDesignerColor = value; }
		}
	}

	/// <summary>
	/// Shows the brush picked in a BrushesPanel.
	/// </summary>
	internal class BrushPropertiesEditor : ContentControl
	{
		private readonly Border preview = new Border { Height = 20, Margin = new Thickness(2) };
		private SilverThemeBrush brush;

		public BrushPropertiesEditor()
		{
			this.Content = this.preview;
		}

		public SilverThemeBrush Brush
		{
			get { return this.brush; }
			set
			{
				this.brush = value;
				this.preview.Background = value == null ? null : ColorUtilities.GetBrush(value.DesignerColor);
			}
		}

		/// <summary>
		/// The picked brush as theme data, or null.
		/// </summary>
		public ThemeBrush ThemeBrush
		{
			get { return this.brush == null ? null : this.brush.ThemeBrush; }
		}
	}
}
