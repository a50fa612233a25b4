using System.Windows;
using DecisionsFramework.ServiceLayer.Services.Folder;

namespace Welnotec.Components.Page.ServiceCatalog
{
	/// <summary>
	/// The panel as one category of the multiple category service catalog: its Tag is then the
	/// category's folder (SubFolderViewData); the panel shows the folder's name and lists the reports
	/// in it (itemsControlReports loads the reports of the folder id in its Tag).
	/// </summary>
	public partial class ServiceCatalogPanel
	{
		/// <summary>Number of category columns the catalog shows the panel in.</summary>
		public int MutipleCatergoryColoumSize { get; set; }

		/// <summary>The icon sits right of the text (the layout of the old catalog style) when set.</summary>
		public bool AlwaysShowIcons
		{
			get { return ShowIconOnRight; }
			set { ShowIconOnRight = value; }
		}

		public bool UseOldStyle { get; set; }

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
