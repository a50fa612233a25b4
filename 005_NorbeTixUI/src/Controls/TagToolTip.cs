/*
 * Renders a tooltip for a tag. It holds the tag name and tooltip text as plain properties, and it
 * raises NoteEdited or NoteDeleted when the template's edit or delete hyperlink is clicked.
 * OnApplyTemplate caches the template parts and moves the click handlers onto the current buttons.
 * ArrangeOverride then uses the cached arrow, panel and transform to shift the panel vertically,
 * based on the height of the panel's first child.
 */
namespace NorbeTix.UI.Controls
{
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Shapes;
	using System.Windows.Media;

	using NorbeTix.UI.Themes;
	using NorbeTix.UI.Controls.Layers;

	[TemplatePart(Name = "hyperlinkDeleteAction", Type = typeof(HyperlinkButton))]
	[TemplatePart(Name = "hyperlinkEditAction", Type = typeof(HyperlinkButton))]
	[TemplatePart(Name = "arrow", Type = typeof(Polygon))]
	[TemplatePart(Name = "actionsPanel", Type = typeof(StackPanel))]
	[TemplatePart(Name = "panelTransform", Type = typeof(TranslateTransform))]
	public class TagToolTip : ContentControl
	{
		private StackPanel itemsPanel;
		private TranslateTransform transform;
		private Polygon arrow;
		private HyperlinkButton editButton;
		private HyperlinkButton deleteButton;

		public event Action NoteDeleted;
		public event Action NoteEdited;

		private string tagName;
		public string TagName
		{
			get { return this.tagName; }
			set { this.tagName = value; }
		}

		private string toolTip;
		public string ToolTip
		{
			get { return this.toolTip; }
			set { this.toolTip = value; }
		}

		public TagToolTip(string tagName, string toolTip)
		{
			TagName = tagName;
			ToolTip = toolTip;
			// Setting the style key here selects the theme style whose template supplies the named
			// parts that OnApplyTemplate fetches.
			ThemeManager.SetStyleKey(this, "TagToolTip");
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			this.arrow = GetTemplateChild("arrow") as Polygon;
			this.itemsPanel = GetTemplateChild("itemsPanel") as StackPanel;
			this.transform = GetTemplateChild("panelTransform") as TranslateTransform;

			// edit button
			HyperlinkButton newEditButton = GetTemplateChild("hyperlinkEditAction") as HyperlinkButton;
			// Handlers are detached from the previous button before the new one is hooked, so a
			// reapplied template neither keeps the old subscription nor fires twice.
			if (this.editButton != newEditButton)
			{
				if (this.editButton != null)
					this.editButton.Click -= editButton_Click;
				this.editButton = newEditButton;
				if (this.editButton != null)
					this.editButton.Click += editButton_Click;
			}

			// delete button
			HyperlinkButton newDeleteButton = GetTemplateChild("hyperlinkDeleteAction") as HyperlinkButton;
			if (this.deleteButton != newDeleteButton)
			{
				if (this.deleteButton != null)
					this.deleteButton.Click -= deleteButton_Click;
				this.deleteButton = newDeleteButton;
				if (this.deleteButton != null)
					this.deleteButton.Click += deleteButton_Click;
			}
		}

		private void deleteButton_Click(object sender, RoutedEventArgs e)
		{
			this.NoteDeleted();
		}

		private void editButton_Click(object sender, RoutedEventArgs e)
		{
			this.NoteEdited();
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			Size ret = base.ArrangeOverride(finalSize);
			// The shift runs only once the arrow and panel parts exist and the panel has at least
			// one child.
			if (this.arrow != null && this.itemsPanel != null && itemsPanel.Children.Count > 0)
			{
				double ypos = itemsPanel.Children[0].RenderSize.Height / 2;

				// shift to center within remaining space after borders.
				double shift = Math.Round(ypos - 7, 0);
				SetTransformY(-shift);
			}

			return ret;
		}

		private void SetTransformY(double value)
		{
			// Y is written only when it differs, so an unchanged shift does not re-set the
			// transform on every arrange pass.
			if (this.transform.Y != value) this.transform.Y = value;
		} 
	}
}
