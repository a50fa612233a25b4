using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace NorbeTix.UI.Controls
{
	/// <summary>
	/// A tab control whose tab headers can be hidden (when only one tab is of use), and which can
	/// show a "+" tab after the others (ShowNewTabButton): choosing it keeps the current tab and
	/// raises NewTabClick.
	/// </summary>
	public class SilverTabControl : TabControl
	{
		private bool showTabHeader = true;
		private TabItem newTabItem;

		public event EventHandler NewTabClick;

		public bool ShowNewTabButton
		{
			get { return this.newTabItem != null; }
			set
			{
				if (value == this.ShowNewTabButton || this.ItemsSource != null)
					return;
				if (value)
				{
					this.newTabItem = new TabItem { Header = "+" };
					this.Items.Add(this.newTabItem);
					this.UpdateHeaders();
				}
				else
				{
					TabItem item = this.newTabItem;
					this.newTabItem = null;
					this.Items.Remove(item);
				}
			}
		}

		public bool ShowTabHeader
		{
			get { return this.showTabHeader; }
			set
			{
				this.showTabHeader = value;
				this.UpdateHeaders();
			}
		}

		protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			base.OnItemsChanged(e);
			this.UpdateHeaders();
			if (this.newTabItem != null && this.Items.IndexOf(this.newTabItem) != this.Items.Count - 1)
				this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(this.KeepNewTabLast));
		}

		/// <summary>
		/// Tabs added after the "+" tab go before it.
		/// </summary>
		private void KeepNewTabLast()
		{
			TabItem item = this.newTabItem;
			if (item == null || this.Items.IndexOf(item) == this.Items.Count - 1)
				return;
			this.Items.Remove(item);
			this.Items.Add(item);
		}

		protected override void OnSelectionChanged(SelectionChangedEventArgs e)
		{
			if (this.newTabItem != null && this.SelectedItem == this.newTabItem)
			{
				// The "+" tab is never the current one: the previous tab stays selected.
				object previous = e.RemovedItems.Count > 0 ? e.RemovedItems[0] : null;
				this.SelectedItem = previous;
				EventHandler handler = this.NewTabClick;
				if (handler != null)
					handler(this, EventArgs.Empty);
				return;
			}
			base.OnSelectionChanged(e);
		}

		private void UpdateHeaders()
		{
			foreach (TabItem tab in this.Items.OfType<TabItem>())
			{
				tab.Height = this.showTabHeader ? double.NaN : 0;
			}
		}
	}
}
