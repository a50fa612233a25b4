/*
 * Lays out a search box over two equal columns, with the folder tree on the left and the item list
 * on the right. Selecting a tree node lists that node's items if it is an IPickerItemsModel,
 * loading them first when needed. Pressing Enter in the search box replaces the list with the
 * model's search results. shownFolder is the only node whose late ItemsLoaded may still fill the
 * list.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DecisionsFramework.SL;
using NorbeTix.UI.Controls.Timber;
using NorbeTix.UI.Tree;

namespace Welnotec.Editors.Pickers
{
    /// <summary>
    /// Picker over an IPickerTreeModel: a search box, the model's folder tree and the list of
    /// items of the selected folder (or of the last search). The item selected in the list is
    /// PickedItem.
    /// </summary>
    public class GenericPickerControl : UserControl
    {
        private readonly TextBox searchBox;
        private readonly SilverTree tree;
        private readonly ListBox items;
        private IPickerTreeModel model;
        private IPickerItemsModel shownFolder;

        public GenericPickerControl()
        {
            // Row 0 sizes to the search box, which spans both columns; row 1 takes the rest of the
            // height and is shared by the tree and the list.
            Grid grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

            searchBox = new TextBox() { Margin = new Thickness(0, 0, 0, 4) };
            searchBox.KeyDown += OnSearchKeyDown;
            Grid.SetColumnSpan(searchBox, 2);
            grid.Children.Add(searchBox);

            tree = new SilverTree();
            tree.SelectedNodeChanged += OnSelectedNodeChanged;
            Grid.SetRow(tree, 1);
            grid.Children.Add(tree);

            items = new ListBox() { Margin = new Thickness(4, 0, 0, 0), DisplayMemberPath = "Label" };
            Grid.SetRow(items, 1);
            Grid.SetColumn(items, 1);
            grid.Children.Add(items);

            Content = grid;
        }

        public void Initialize(IPickerTreeModel model)
        {
            this.model = model;
            // A null model clears the tree, and the search handler ignores Enter until a model is
            // set.
            tree.RootModelNode = model == null ? null : model.RootNavigationNode;
        }

        /// <summary>
        /// The item selected in the list, or null.
        /// </summary>
        public PickerItem PickedItem
        {
            get { return items.SelectedItem as PickerItem; }
        }

        private void OnSelectedNodeChanged(object sender, SilverTreeNodeEventArgs args)
        {
            // The previous folder is unhooked first, so that its late ItemsLoaded can't overwrite
            // the new selection's list.
            if (shownFolder != null)
                shownFolder.ItemsLoaded -= OnFolderItemsLoaded;
            shownFolder = args.NodeModel as IPickerItemsModel;
            SetItemTemplate(args.NodeModel as IPickerItemsCustomTemplate);
            if (shownFolder == null)
            {
                items.ItemsSource = null;
                return;
            }
            if (shownFolder.HasLoadedItems)
                items.ItemsSource = shownFolder.Items;
            else
            {
                // The list stays empty until the folder reports ItemsLoaded; the handler is hooked
                // before LoadItems so that a load finishing during the call is still seen.
                items.ItemsSource = null;
                shownFolder.ItemsLoaded += OnFolderItemsLoaded;
                shownFolder.LoadItems();
            }
        }

        private void OnFolderItemsLoaded(object sender, EventArgs e)
        {
            IPickerItemsModel folder = (IPickerItemsModel)sender;
            // Each handler detaches itself after one load, and results from a folder that is no
            // longer shown are dropped.
            folder.ItemsLoaded -= OnFolderItemsLoaded;
            if (folder == shownFolder)
                items.ItemsSource = folder.Items;
        }

        private void SetItemTemplate(IPickerItemsCustomTemplate custom)
        {
            DataTemplate template = custom == null ? null : custom.CustomDataTemplate;
            if (template != null)
            {
                // WPF rejects an ItemsControl with both DisplayMemberPath and ItemTemplate set, so
                // each branch clears one before setting the other.
                items.DisplayMemberPath = null;
                items.ItemTemplate = template;
            }
            else
            {
                items.ItemTemplate = null;
                items.DisplayMemberPath = "Label";
            }
        }

        /// <summary>
        /// Enter searches the model off the UI thread and lists what it finds.
        /// </summary>
        private void OnSearchKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter || model == null)
                return;
            string text = searchBox.Text;
            // The model and text are captured now, so a later Initialize or edit can't change a
            // running search; clearing shownFolder stops a pending folder load from replacing the
            // results.
            IPickerTreeModel current = model;
            if (shownFolder != null)
                shownFolder.ItemsLoaded -= OnFolderItemsLoaded;
            shownFolder = null;
            SetItemTemplate(null);
            SilverDispatcher.StartThread(() =>
            {
                PickerItem[] found = current.Search(text) ?? new PickerItem[0];
                // The results are set on the UI thread, and a null result lists nothing.
                SilverDispatcher.Send(() => items.ItemsSource = found);
            });
        }
    }
}
