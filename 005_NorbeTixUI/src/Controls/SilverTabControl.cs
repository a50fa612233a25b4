using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace NorbeTix.UI.Controls
{
	/// <summary>
	/// A tab control whose tab headers can be hidden (when only one tab is of use).
	/// </summary>
	public class SilverTabControl : TabControl
	{
		private bool showTabHeader = true;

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
