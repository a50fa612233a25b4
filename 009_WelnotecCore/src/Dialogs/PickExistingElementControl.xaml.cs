/*
 * Lets the user choose an existing element by browsing a folder tree or by searching, and exposes
 * the chosen element's EntityId as RegistrationId. Showing results hides the tree pane; clearing
 * the search box shows the tree again and restores its leaf as the pick. Searches and the
 * preselected-template lookup run through SilverDispatcher worker threads and post UI updates back
 * with SilverDispatcher.Send. Each selection change in either pane rebuilds a preview panel.
 */
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.Timber;
using NorbeTix.UI.Tree;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Welnotec.Core.Dialogs
{
    public partial class PickExistingElementControl : UserControl
    {
        /// <summary>
        /// Keeps the last leaf chosen in the tree or the search results; selecting a folder node
        /// afterwards does not clear it.
        /// </summary>
        private string registrationId;
        private ElementType elementType;
        private string subElementType;

        /// <summary>
        /// Item from the tree's latest selection, or null after a folder node; TxtSearch_OnClear
        /// uses it to restore the pick.
        /// </summary>
        private DesignerFolderItem itemSelectedInTree;

        public PickExistingElementControl()
        {
            InitializeComponent();
            this.Loaded += (_, e) => this.Focus();
        }

        public void Initialize(string folderId, ElementType elementType, string preselectedTemplateId = null, string subElementType = null)
        {
            this.elementType = elementType;
            this.subElementType = subElementType;
            // The tree has no root until this runs; the same elementType and subElementType later
            // filter searches.
            this.tree.RootModelNode = new BrowseNodeRootModel(folderId, elementType, subElementType, false);
            this.tree.SelectedNodeChanged += OnSelectedTreeNodeChanged;

            // A preselected template bypasses browsing: it is loaded and shown as the single,
            // selected search result.
            if (!String.IsNullOrWhiteSpace(preselectedTemplateId))
                SetPreselectedTemplate(preselectedTemplateId);
        }

        public string RegistrationId
        {
            get { return this.registrationId; }
        }

        private void OnSelectedTreeNodeChanged(object sender, SilverTreeNodeEventArgs args)
        {
            // Only BrowseLeafModel nodes carry an item; a folder node gives null, which hides the
            // preview but leaves registrationId unchanged.
            DesignerFolderItem item = (args.NodeModel as BrowseLeafModel)?.DesignerFolderItem;
            if (item != null)
            {
                this.registrationId = item.EntityId;
            }

            this.itemSelectedInTree = item;
            PreviewItem(item);
        }

        private void OnSearch(object sender, SilverSearchBox.SearchEventArgs e)
        {
            // templatesOnly is passed as false with no tags, so only this.elementType is searched.
            SilverDispatcher.StartSafeThread<string, bool, string[]>(DoSearch, e.SearchText, false, new string[0]);
        }

        private void DoSearch(string searchText, bool templatesOnly, string[] tags)
        {
            try
            {
                // Clears old results and shows the spinner; the finally block hides it even if the
                // service call throws.
                SilverDispatcher.Send(OnSearchStart);

                // With templatesOnly true the search covers two types, {elementType,
                // OptionTemplate}.
                var types = !templatesOnly
                    ? new[] { this.elementType }
                    : new[] { this.elementType, ElementType.OptionTemplate };

                // Null text and tags become empty values; the second string argument is always
                // empty.
                DesignerFolderItem[] results = SilverServices.ConfigSerivce.SearchDesignerItems(SilverServices.Context,
                                                                                      searchText ?? String.Empty,
                                                                                      String.Empty,
                                                                                      tags ?? new string[0],
                                                                                      types,
                                                                                      this.subElementType);

                // A null result becomes an empty array, so the search pane still opens, showing no
                // rows.
                SilverDispatcher.Send(DisplaySearchResults, results ?? new DesignerFolderItem[0]);
            }
            finally
            {
                SilverDispatcher.Send(OnSearchEnd);
            }
        }

        private void OnSearchStart()
        {
            this.lstResults.ItemsSource = null;
            spinner.Visibility = Visibility.Visible;
        }

        private void OnSearchEnd()
        {
            spinner.Visibility = Visibility.Collapsed;
        }

        private void SetPreselectedTemplate(string templateId)
        {
            // Initialize calls this on the UI thread, so it re-invokes itself via StartSafeThread
            // to keep the GetDesignerItem call off that thread; the second pass skips this branch.
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartSafeThread((Action<string>)SetPreselectedTemplate, templateId);
                return;
            }

            ConfigurationStorageServiceClient client = new ConfigurationStorageServiceClient();
            DesignerFolderItem template = client.GetDesignerItem(SilverServices.Context, templateId);
            // A missing id is an error rather than an empty result.
            if (template == null)
                throw new InvalidOperationException(String.Format("Element registration with id '{0}' not found.", templateId));

            // Back on the UI thread the template is the only row; this method never sets
            // registrationId itself, so selecting row 0 is what lets the selection handler make it
            // the pick.
            SilverDispatcher.Send((Action<DesignerFolderItem>)(reg =>
            {
                DisplaySearchResults(new DesignerFolderItem[] { reg });
                this.lstResults.SelectedIndex = 0;
            }), template);
        }

        private void DisplaySearchResults(DesignerFolderItem[] registrations)
        {
            // Sorted by Name, the column shown; a null array skips sorting and empties the list.
            if (registrations != null)
            {
                registrations = registrations
                                    .OrderBy(r => r.Name)
                                    .ToArray();
            }

            this.lstResults.DisplayMemberPath = "Name";
            this.lstResults.ItemsSource = registrations;

            // Any display of results, even an empty one, swaps the tree pane for the search pane.
            this.paneSearch.Visibility = Visibility.Visible;
            this.paneBrowse.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Moves focus from the list to its selected row so keyboard navigation starts there;
        /// ContainerFromIndex gives null for rows not yet generated.
        /// </summary>
        private void OnListBoxGotFocus(object sender, RoutedEventArgs e)
        {
            if (lstResults != null &&
                lstResults.Items != null &&
                lstResults.Items.Any() &&
               lstResults.SelectedItem != null)
            {
                ListBoxItem selectedListItem = lstResults.ItemContainerGenerator.ContainerFromIndex(lstResults.SelectedIndex) as ListBoxItem;
                if (selectedListItem != null)
                    selectedListItem.Focus();
            }
        }

        private void OnSelectedSearchItemChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only the first added item counts; a change with nothing added yields null, hiding
            // the preview while keeping the earlier pick.
            var item = (e.AddedItems != null && e.AddedItems.Count > 0
                         ? e.AddedItems[0] as DesignerFolderItem
                         : null);
            // A search result is picked as a tree item is.
            if (item != null)
                this.registrationId = item.EntityId;

            PreviewItem(item);
        }

        private void PreviewItem(DesignerFolderItem item)
        {
            this.preview.Content = null; // Force recreating the content control (avoid caching)

            // Set before the new DesignerElementView is assigned, so the view inherits the item as
            // its DataContext.
            this.preview.DataContext = item;
            if (item != null)
            {
                this.previewPanel.Visibility = Visibility.Visible;
                this.preview.Content = new DesignerElementView();
            }
            else
                this.previewPanel.Visibility = Visibility.Collapsed;
        }

        private void TxtSearch_OnClear(object sender, EventArgs e)
        {
            // The results list keeps its items; only the panes swap.
            paneSearch.Visibility = Visibility.Collapsed;
            paneBrowse.Visibility = Visibility.Visible;

            // The tree's leaf, shown again, is the pick again. Leaves the pane as it is when nothing
            // was chosen in the tree, because PreviewItem is skipped.
            if (itemSelectedInTree != null)
            {
                this.registrationId = itemSelectedInTree.EntityId;
                PreviewItem(itemSelectedInTree);
            }
        }
    }
}
