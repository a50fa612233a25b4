using System.Windows;
using System.Windows.Controls;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Services.ServiceCatalog;

namespace Welnotec.Components.Page.ServiceCatalog
{
	/// <summary>
	/// The panel as one category of the multiple category service catalog: its Tag is then the
	/// category's folder (SubFolderViewData); the panel shows the folder's name, lists the reports
	/// in it (itemsControlReports loads the reports of the folder id in its Tag) and, below, the
	/// category's catalog items, each in a panel of its own whose Tag is the ServiceCatalogItem.
	/// </summary>
	public partial class ServiceCatalogPanel
	{
		/// <summary>
		/// Number of category columns the catalog shows the panel in: in a single column the items
		/// wrap across its width, in more columns they stack.
		/// </summary>
		public int MutipleCatergoryColoumSize { get; set; }

		/// <summary>The catalog's "Always Show Icons" setting, handed on to the item panels.</summary>
		public bool AlwaysShowIcons { get; set; }

		/// <summary>The old catalog style: the icon sits right of the text.</summary>
		public bool UseOldStyle
		{
			get { return ShowIconOnRight; }
			set { ShowIconOnRight = value; }
		}

		/// <summary>Compact style: tighter margins.</summary>
		public bool UseCompactStyle
		{
			get { return useCompactStyle; }
			set
			{
				useCompactStyle = value;
				if (value)
					Margin = new Thickness(2);
			}
		}
		private bool useCompactStyle;

		/// <summary>Shows the category's catalog items, each in an item panel with the category's settings.</summary>
		public void ShowCatalogItems(ServiceCatalogItem[] items)
		{
			panelItems.Children.Clear();
			panelItems.Orientation = MutipleCatergoryColoumSize == 1 ? Orientation.Horizontal : Orientation.Vertical;
			foreach (ServiceCatalogItem item in items)
			{
				ServiceCatalogPanel panel = new ServiceCatalogPanel { Tag = item, AlwaysShowIcons = AlwaysShowIcons, UseOldStyle = UseOldStyle };
				if (panelItems.Orientation == Orientation.Horizontal)
					panel.Width = 300;
				panelItems.Children.Add(panel);
			}
		}

		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);
			var category = e.Property == TagProperty ? e.NewValue as SubFolderViewData : null;
			if (category == null)
				return;
			textBlockItemName.Text = category.FolderDisplayName;
			itemsControlReports.Tag = category.FolderId;
		}
	}
}
