/*
 * Named group of designer folder items: Items is the collection callers fill, and FinalItems is a
 * PagedCollectionView over it sorted by Name ascending, so additions to Items appear in the view
 * already sorted.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;

namespace Welnotec.Components.Page.DesignerFolder
{
    public sealed class DesignerFolderItemGroup
    {
        private string groupName;
        public string Name { get { return this.groupName; } set { this.groupName = value; } }

        private ObservableCollection<DesignerFolderItem> items;
        public ObservableCollection<DesignerFolderItem> Items { get { return this.items; } private set { this.items = value; } }

        private PagedCollectionView finalItems;
        
        public PagedCollectionView FinalItems { get { return this.finalItems; } private set { this.finalItems = value; } }

        public DesignerFolderItemGroup()
        {
            this.Items = new ObservableCollection<DesignerFolderItem>();
            // The view wraps this same collection, so it must be built after Items; the private
            // Items setter is only used here, so the view stays attached to it.
            this.FinalItems = new PagedCollectionView(this.Items);
            this.FinalItems.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
        }

        public DesignerFolderItemGroup(string name) : this()
        {
            this.Name = name;
        }
    }
}
