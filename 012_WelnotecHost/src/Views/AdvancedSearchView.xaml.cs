/*
 * Builds a SearchItem from the search box, the type filter list and the tags view, and hands it to
 * the controller. RefreshTypes loads the type list on a worker started through SilverDispatcher
 * and returns the sorted result through SilverDispatcher.Send; a refreshing flag stops loads from
 * overlapping. One SearchItem instance serves as the DataContext and is overwritten on every
 * search, whether the search comes from the Find button or from the box's Search event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using static NorbeTix.UI.SilverServices;
using SilverServices = NorbeTix.UI.SilverServices;
using Welnotec.Host.Models;
using NorbeTix.UI.Logging;

namespace Welnotec.Host.Views
{
	public partial class AdvancedSearchView : UserControl
	{
		public AdvancedSearchView()
		{
			InitializeComponent();
            
            // The box's Search event takes the same path as the Find button, and
            // OnFindButtonClicked then reads txtTextToSearch.Text into TextToSearch again.
            txtTextToSearch.Search += (s, args) =>
            {
                searchItem.TextToSearch = args.SearchText;
                OnFindButtonClicked(this, new RoutedEventArgs());
            };
            

            knownTypesList.Items.Clear();
            DataContext = searchItem;
		}

        internal IFrontendController Controller { get; set; }

        bool refreshing = false;
        public void RefreshTypes()
        {
            // While a load is running, further calls return at once and leave that load to fill
            // the list.
            if (refreshing) return;

            knownTypesList.ItemsSource = new System.Collections.Generic.List<TypeItem>();
            
            refreshing = true;
            DecisionsFramework.SL.SilverDispatcher.StartThread(RefreshTypesAsync);
        }

        private void RefreshTypesAsync()
        {
            try
            {
                List<TypeItem> knwonTypes = new System.Collections.Generic.List<TypeItem>();
                string[] folderEntityTypes = SilverServices.DataStructureService.GetAllFolderEntityTypes(SilverServices.Context);
                foreach (string type in folderEntityTypes)
                {
                    knwonTypes.Add(new TypeItem(type));
                }

                DecisionsFramework.SL.SilverDispatcher.Send(() =>
                    {
                        // The flag is cleared here, alongside the list update, so the next
                        // RefreshTypes can start a new load.
                        refreshing = false;

                        knownTypesList.ItemsSource = knwonTypes.OrderBy(item => item.DisplayText);

                        txtTextToSearch.Focus(); // set cursor in search box.
                    });
            }
            catch (Exception ex)
            {
                NorbeTix.UI.Logging.Extenders.LogWarning(ex);
                // The flag is cleared so a later RefreshTypes can retry, and the list stays empty.
                refreshing = false;
            }
        }

        private void OnSearchTypeChanged(object sender, RoutedEventArgs e)
        {
            if (chkSearchTypes.IsChecked.HasValue && chkSearchTypes.IsChecked.Value)
                knownTypesList.Visibility = Visibility.Visible;
            else
                knownTypesList.Visibility = Visibility.Collapsed;
        }

        SearchItem searchItem = SearchItem.Empty;
        private void OnFindButtonClicked(object sender, RoutedEventArgs e)
        {
            searchItem.TextToSearch = txtTextToSearch.Text;
            // package up search types.
            searchItem.EntityType = null;
            searchItem.ExcludeHidden = chkExcludeHidden.IsChecked.Value;

            if (chkSearchTypes.IsChecked.HasValue && chkSearchTypes.IsChecked.Value)
            {
                List<string> types = new List<string>();
                foreach (var knownTypeItem in knownTypesList.Items)
                {
                    TypeItem typeItem = (TypeItem)knownTypeItem;
                    if (typeItem != null && typeItem.IsSelected)
                        types.Add(typeItem.FullTypeName);
                }
                if (types.Count > 0)
                    searchItem.EntityType = types.ToArray();
            }

            // tags
            searchItem.Tags = this.tagsView.GetCurrentTags();

            if (Controller != null)
                Controller.RunSearch(searchItem);
        }
	}

}
