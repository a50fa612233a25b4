/*
 * A ListBox of pinned folders whose items use PinnedFolderListBoxItem containers and whose
 * template supplies a layout root, an add button, an "All (n)" toggle and a lower separator.
 * OnApplyTemplate looks up these parts and copies AddItemCommand and ShowMoreItemsCommand onto
 * them, so the commands must be set before the template is applied. On each arrange it asks the
 * items host, a PinnedFolderListPanel, whether every item fit, and it shows or hides the toggle
 * with a tooltip counting the hidden items.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Welnotec.Host.Views
{
	[TemplatePart(Name = LayoutRootName, Type = typeof(Panel))]
	[TemplatePart(Name = AddItemButtonName, Type = typeof(Button))]
	[TemplatePart(Name = ShowMoreButtonName, Type = typeof(ToggleButton))]
	[TemplatePart(Name = LowerSeparatorName, Type = typeof(Border))]
	public class PinnedFolderListBox : ListBox
	{
		private const string LayoutRootName = "LayoutRoot_Part";
		private const string AddItemButtonName = "AddItem_Part";
		private const string ShowMoreButtonName = "ShowMoreItems_Part";
		private const string LowerSeparatorName = "LowerSeparator_Part";

		private Panel layoutRoot;
		private Button addItemButton;
		private ToggleButton showMoreButton;
		private Border lowerSeparatorBorder;

		public bool ShowAddItemButton
		{
			// The add button is shown and hidden through Opacity, so it keeps its layout space;
			// before the template is applied the getter returns false and the setter has no
			// effect.
			get
			{
				if (addItemButton != null)
					return addItemButton.Opacity == 1;

				return false;
			}
			set
			{
				if (addItemButton != null)
					addItemButton.Opacity = value ? 1 : 0;
			}
		}

		public ICommand AddItemCommand { get; set; }
		public ICommand ShowMoreItemsCommand { get; set; }

		public bool IsMoreItemsButtonChecked
		{
			get { return showMoreButton != null && showMoreButton.IsChecked == true; }
			set
			{
				if (showMoreButton != null)
					showMoreButton.IsChecked = value;
			}
		}

		protected override DependencyObject GetContainerForItemOverride()
		{
			return new PinnedFolderListBoxItem();
		}

		protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			base.OnItemsChanged(e);

			// The label is refreshed only while there are items, so after the list is emptied it
			// keeps the last count.
			if (showMoreButton != null && this.Items.Count > 0)
				showMoreButton.Content = String.Format("All ({0})", this.Items.Count);

			if (lowerSeparatorBorder != null)
				lowerSeparatorBorder.Visibility = this.Items.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			layoutRoot = GetTemplateChild(LayoutRootName) as Panel;

			// Commands are removed from the previous parts before the new ones are looked up, so
			// re-templating leaves no command on buttons that are no longer shown.
			if (addItemButton != null)
				addItemButton.Command = null;

			addItemButton = GetTemplateChild(AddItemButtonName) as Button;
			if (addItemButton != null)
				addItemButton.Command = AddItemCommand;

			if (showMoreButton != null)
				showMoreButton.Command = null;

			showMoreButton = GetTemplateChild(ShowMoreButtonName) as ToggleButton;
			if (showMoreButton != null)
			{
				showMoreButton.Command = ShowMoreItemsCommand;
				if (Items.Count > 0)
					showMoreButton.Content = String.Format("All ({0})", Items.Count);
			}

			lowerSeparatorBorder = GetTemplateChild(LowerSeparatorName) as Border;
			if (lowerSeparatorBorder != null)
			{
				lowerSeparatorBorder.Visibility = this.Items.Count > 0 ? Visibility.Visible : Visibility.Collapsed;

			}
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			Size s = base.ArrangeOverride(finalSize);

			if (layoutRoot != null)
			{
				foreach (UIElement ui in layoutRoot.Children)
				{
					ui.InvalidateArrange();
				}
				// The cast relies on the items panel being a PinnedFolderListPanel, whose own
				// arrange sets the counts read below.
				var pfListPanel = this.GetItemsHost() as PinnedFolderListPanel;
				if (pfListPanel.AreAllViewsRendered)
				{
					if (showMoreButton != null)
					{
						showMoreButton.Visibility = Visibility.Collapsed;
						showMoreButton.InvalidateArrange();
						pfListPanel.InvalidateArrange();
					}
				}
				else
				{
					if (showMoreButton != null)
					{
						// The panel sets VirtualViews to its child count and RealizedViews to the
						// number that fit; with 10 and 7 the tooltip reads "(3 more)".
						string tooltip = String.Format("Show All Pinned Folders ({0} more)", pfListPanel.VirtualViews - pfListPanel.RealizedViews);
						SetToolTip(showMoreButton, tooltip);

						// The toggle and panel are invalidated only when the visibility actually
						// changes, so a steady state does not keep requesting new arrange passes.
						if (showMoreButton.Visibility == Visibility.Collapsed)
						{
							showMoreButton.Visibility = Visibility.Visible;
							showMoreButton.InvalidateArrange();
							pfListPanel.InvalidateArrange();
						}
					}
				}
			}

			return s;
		}

		private void SetToolTip(DependencyObject element, string toolTipText)
		{
			// Only an existing ToolTip object is updated; if the element has no ToolTip instance,
			// nothing changes.
			var tt = ToolTipService.GetToolTip(element) as ToolTip;
			if (tt != null)
				tt.Content = toolTipText;
		}
	}
}
