/*
 * Shows a list whose item templates contain a HyperlinkButton named LinkButton, and raises one
 * LinkClickedEvent on the list when any of those buttons is clicked. Each generated container
 * hooks its Loaded event. On Loaded, the button is found in the visual tree, tagged with its
 * container and wired to the click handler.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welnotec.Controls.Helpers;
using NorbeTix.UI.Themes;

namespace Welnotec.Controls.Editors
{
	public class LinkListBox : ListBox
	{
		public LinkListBox()
		{
			// Keeps the list control itself out of keyboard tab order.
			this.IsTabStop = false;
			ThemeManager.SetStyleKey(this, "LinkListBox");
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
		}

		protected override DependencyObject GetContainerForItemOverride()
		{
			ListBoxItem item = new ListBoxItem();
			if(this.ItemContainerStyle != null)
				item.Style = this.ItemContainerStyle;
			item.Loaded += this.item_Loaded;
			return item;
		}

		private void item_Loaded(object sender, RoutedEventArgs e)
		{
			ListBoxItem item = sender as ListBoxItem;
			var found = ControlTreeHelper.FindDownInTree(item, typeof(HyperlinkButton));
			if(found != null && found.Any(b => b.Name == "LinkButton"))
			{
				HyperlinkButton btn = found.FirstOrDefault(obj => obj.Name == "LinkButton") as HyperlinkButton;
				if(btn != null)
				{
					btn.Tag = item;
					// Removing the handler before adding it keeps a single subscription when
					// Loaded fires again for the same container.
					btn.Click -= this.linkButton_Click;
					btn.Click += this.linkButton_Click;
				}
			}
		}
		
		public event RoutedEventHandler LinkClickedEvent;

		private void InvokeOnLinkClicked(object sender, RoutedEventArgs routedEventArgs)
		{
			RoutedEventHandler handler = this.LinkClickedEvent;
			if(handler != null)
				handler(sender, routedEventArgs);
		}

		void linkButton_Click(object sender, RoutedEventArgs e)
		{
			HyperlinkButton btn = sender as HyperlinkButton;
			// Only buttons tagged in item_Loaded raise the event, and the button, not the
			// container, is passed on as sender.
			if(btn != null && btn.Tag != null)
			{
				ListBoxItem item = btn.Tag as ListBoxItem;
				if(item is ListBoxItem)
				{
					this.InvokeOnLinkClicked(sender, e);
				}
			}
		}
	}
}
