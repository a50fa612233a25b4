using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DecisionsFramework.ServiceLayer.Services.Theme;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Utilities;

namespace NorbeTix.UI.Controls
{
	/// <summary>
	/// Picks one of the current theme's brushes. DesignerColor is the color of the picked brush;
	/// until one is picked it is the color last given to the panel (LastDesignerColor).
	/// </summary>
	public class BrushesPanel : ContentControl
	{
		private readonly ListBox list = new ListBox { MaxHeight = 250 };
		internal readonly BrushPropertiesEditor propertiesEditor = new BrushPropertiesEditor();

		public BrushesPanel()
		{
			this.list.SelectionChanged += (s, e) =>
			{
				SilverThemeBrush brush = this.list.SelectedItem is ListBoxItem ? ((ListBoxItem)this.list.SelectedItem).Tag as SilverThemeBrush : null;
				this.propertiesEditor.Brush = brush;
			};
			StackPanel panel = new StackPanel();
			panel.Children.Add(this.list);
			panel.Children.Add(this.propertiesEditor);
			this.Content = panel;
		}

		/// <summary>
		/// Lists the brushes of the theme in the context.
		/// </summary>
		public void SetEditorContext(ThemeEditorContext context)
		{
			this.list.Items.Clear();
			this.propertiesEditor.Brush = null;
			if (context == null)
				return;
			foreach (SilverThemeBrush brush in context.Brushes.OrderBy(b => b.Category).ThenBy(b => b.Control).ThenBy(b => b.Property))
				this.list.Items.Add(new ListBoxItem { Content = string.Format("{0}.{1}.{2}", brush.Category, brush.Control, brush.Property), Tag = brush });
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
