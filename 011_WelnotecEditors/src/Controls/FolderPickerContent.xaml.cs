/*
 * Lets the user pick a folder in a dialog, either by browsing a tree under a root (given as an id
 * or a SystemFolder) or by searching folder names, and reports the choice through OKClick or
 * CancelClick. Both views feed the same SelectedFolderId and path text, and switching tabs replays
 * the visible view's selection so those stay in step with what is shown. Searches run on a
 * background thread and post results back to the UI thread, where results for outdated text are
 * dropped. The hidden-folders checkbox reloads whichever view is active. A separate menu path
 * lists add-folder actions for the selected tree node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.SL;
using System.Text;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Utilities;
using NorbeTix.UI.Tree;
using DecisionsFramework.ServiceLayer.Actions;
using NorbeTix.UI.Actions;
using NorbeTix.UI.Controls;
using NorbeTix.UI;
using DecisionsFramework.Data.ORMapper;

namespace Welnotec.Editors.Controls 
{
    public partial class FolderPickerContent : UserControl, NorbeTix.UI.Controls.ISilverWindowContent
    {

        #region ISilverWindowContent Members

        public bool? CanMaximize
        {
            get { return null; }
        }

        public bool? CanResize
        {
            get { return null; }
        }

        public bool? CanMove
        {
            get { return null;  }
        }

        public bool? CanClose
        {
            get { return null; }
        }

        public string WindowTitle
        {
            get { return "Select Folder"; }
        }

        public bool? AutoFocusContent
        {
            get { return null; }
        }

        /// <summary>
        /// Gives the host window a fixed starting size of 500 by 500.
        /// </summary>
        public Size? DefaultWindowSize
        {
            get { return new Size(500, 500); }
        }

        #endregion
    
        /// <summary>
        /// Latest search text; the background search compares its own text against this to decide
        /// whether its results are still wanted.
        /// </summary>
        private string folderName;
        /// <summary>
        /// Results of the last search, already reduced by Bind when hidden folders are off.
        /// </summary>
        private Folder[] folders;
        private string rootFolderId;
        private SystemFolder? rootFolder;
        private string selectedFolderId;
        private bool expandTreeNodes = false;

        /// <summary>
        /// Passes a null showSearch, so the search tab stays visible.
        /// </summary>
        public FolderPickerContent() : this(null, null, null) { }


        public FolderPickerContent(string rootFolderId, bool showSearch) : this(rootFolderId, null, showSearch) {}
        public FolderPickerContent(SystemFolder rootFolder, bool showSearch) : this(null, rootFolder, showSearch) {}
        
        
        /// <summary>
        /// A supplied rootFolder takes precedence over rootFolderId for the tree. Only an explicit
        /// false for showSearch hides the search tab.
        /// </summary>
        private FolderPickerContent(string rootFolderID, SystemFolder? rootFolder, bool? showSearch)
        {
            InitializeComponent();
            this.rootFolderId = rootFolderID;
            this.rootFolder = rootFolder;
            if (showSearch.HasValue && !showSearch.Value)
                this.searchTab.Visibility = Visibility.Collapsed;

            if (rootFolder.HasValue)
            {
                folderPickerTree.DisplayFolders(this.rootFolder.Value);
            }
            else
            {
                folderPickerTree.DisplayFolders(this.rootFolderId);
            }

            chkShowHidden.Unchecked += chkShowHidden_Unchecked;
            chkShowHidden.Checked += chkShowHidden_Checked;

            this.searchBox.TextChanged += new EventHandler<NorbeTix.UI.Controls.SilverSearchBox.TextItemChangedEventArgs>(searchBox_TextChanged);

            this.OKButton.Click += new RoutedEventHandler(OKButton_Click);
            this.CancelButton.Click += new RoutedEventHandler(CancelButton_Click);

            folderPickerTree.SelectionChanged += new EventHandler(folderPickerTree_SelectionChanged);
            this.displayfolderList.SelectionChanged += new SelectionChangedEventHandler(displayfolderList_SelectionChanged);
            MainTabControl.SelectionChanged += OnMainTabSelectionChanged;
        }

        private void chkShowHidden_Checked(object sender, RoutedEventArgs e)
        {
            HideUnHideHiddenFolders();
        }

        private void chkShowHidden_Unchecked(object sender, RoutedEventArgs e)
        {
            HideUnHideHiddenFolders();
        }

        /// <summary>
        /// Both checkbox events land here, so the active tab is rebuilt with the new hidden-folder
        /// setting. The search tab re-runs the last query rather than filtering cached results,
        /// because Bind has already removed hidden entries from the stored array.
        /// </summary>
        private void HideUnHideHiddenFolders()
        {
            this.folderPickerTree.ShowHidden = (chkShowHidden.IsChecked == true);
            if (browseTab.IsSelected)
            {
                if (rootFolder.HasValue)
                {
                    folderPickerTree.DisplayFolders(this.rootFolder.Value);
                }
                else
                {
                    folderPickerTree.DisplayFolders(this.rootFolderId);
                }
            }
            if (searchTab.IsSelected)
            {
                if (!String.IsNullOrWhiteSpace(folderName))
                {
                    searchFolder(folderName);
                }
            }
        }

        private void searchBox_TextChanged(object sender, NorbeTix.UI.Controls.SilverSearchBox.TextItemChangedEventArgs e)
        {
            // An emptied search box leaves the previous results on screen.
            if (!string.IsNullOrEmpty(e.Data.ToString()))
            {
                searchFolder(e.Data.ToString());
            }
        }

        /// <summary>
        /// The query text is recorded before the thread starts, so a later keystroke replaces it
        /// and earlier searches discard their results. For example, typing "ab" after "a" makes the
        /// "a" search return without binding. The list is emptied while the search runs.
        /// </summary>
        private void searchFolder(string searchText)
        {
            folderName = searchText;
            displayfolderList.ItemsSource = "";

            SilverDispatcher.StartThread(() =>
            {
                Folder[] found;
                // Perform the search in a background thread
                if (rootFolderId != null)
                {
                    found = (from f in SilverServices.FolderService.SearchSubFolders(SilverServices.Context, searchText, rootFolderId, QueryMatchType.Contains)
                               orderby f.EntityName
                               select f).ToArray();
                }
                else
                {
                    found = (from f in SilverServices.FolderService.Search(SilverServices.Context, searchText, QueryMatchType.Contains)
                               orderby f.EntityName
                               select f).ToArray();
                }

                // Send marshals back to the UI thread so the fields and list are only touched
                // there.
                SilverDispatcher.Send(() =>
                {
                    // Results for text that is no longer current are discarded.
                    if (folderName != searchText)
                        return;
                    folders = found;
                    // UI operations in foreground thread
                    this.Bind();
                });
            });
        }

        /// <summary>
        /// With hidden folders off, the filter overwrites the folders field itself, not just what
        /// the list shows.
        /// </summary>
        public void Bind()
        {
            if (chkShowHidden.IsChecked == false)
            {
                this.folders = folders.Where(f => f.Hidden == false).ToArray();
            }
            displayfolderList.ItemsSource = folders;
            displayfolderList.DisplayMemberPath = "EntityName";
        }

        string currentFolderId;
        public string CurrentFolderId
        {
            get { return currentFolderId; }
            set { currentFolderId = value; }
        }

        bool showCurrentFolder;
        public bool ShowCurrentFolder
        {
            get { return showCurrentFolder; }
            set { showCurrentFolder = value; }
        }

        bool showRootFolder;
        public bool ShowRootFolder
        {
            get { return showRootFolder; }
            set { showRootFolder = value; }
        }

        bool showParentFolder;
        public bool ShowParentFolder
        {
            get { return showParentFolder; }
            set { showParentFolder = value; }
        }

        public bool ExpandTreeNodes
        {
            get { return expandTreeNodes; }
            set
            {
                expandTreeNodes = value;
                this.folderPickerTree.AutoExpandNodes = value;                
            }
        }

        public String SelectedFolderId
        {
            get { return this.selectedFolderId; }
            set 
            { 
                this.selectedFolderId = value;
                // OK is disabled when the choice equals CurrentFolderId. For example, if
                // CurrentFolderId is "F1", picking "F1" disables OK and picking "F2" enables it.
                this.OKButton.IsEnabled = (selectedFolderId != CurrentFolderId);
            }
        }

        /// <summary>
        /// Also called with null args when the search tab becomes active. A null selection, such as
        /// after the list is cleared, keeps the previous path text and id.
        /// </summary>
        private void displayfolderList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (displayfolderList.SelectedItem != null)
            {
                Folder folder = (Folder)displayfolderList.SelectedItem;
                DispaySelectedFolder.Text = GetDisplayFullPath(folder);
                this.SelectedFolderId = folder.FolderID;
            }
        }

        /// <summary>
        /// The path text is rewritten even when nothing is selected (it becomes "/"), but
        /// SelectedFolderId keeps its last value.
        /// </summary>
        private void folderPickerTree_SelectionChanged(object sender, EventArgs e)
        {
            DispaySelectedFolder.Text = GetDisplayFullPath(folderPickerTree.SelectedFolder);
            if (folderPickerTree.SelectedFolder != null)
                this.SelectedFolderId = folderPickerTree.SelectedFolder.FolderID;
        }

        /// <summary>
        /// Builds a slash-prefixed path and falls back to the entity name when FullPath is empty. A
        /// folder "Docs" with no FullPath gives "/Docs", and a null folder gives "/".
        /// </summary>
        private string GetDisplayFullPath(Folder folder)
        {
            StringBuilder path = new StringBuilder();
            path.Append("/");
                
            if (folder != null && String.IsNullOrEmpty(folder.FullPath))
            {
                path.Append(folder.EntityName);
            }
            else
            {
                if (folder != null) path.Append(folder.FullPath);
            }

            return path.ToString();
        }


        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.InvokeCancelClick(null);
        }

        public void InvokeOKClick(EventArgs e)
        {
            if (OKClick != null)
                OKClick(this, e);
        }

        public void InvokeCancelClick(EventArgs e)
        {
            if (CancelClick != null)
                CancelClick(this, e);
        }

        public event EventHandler OKClick;
        public event EventHandler CancelClick;

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // GetDisplayFullPath always yields at least "/", so once a selection handler has
            // written the text this check passes.
            if (String.IsNullOrEmpty(this.DispaySelectedFolder.Text))
            {
                NorbeTix.UI.Dialogs.MessageDialog.Show("Required Field", "Please Select Folder");
                return;
            }
            this.InvokeOKClick(null);
        }

        /// <summary>
        /// The selected node's id is read on the UI thread before the action lookup moves to a
        /// background thread. With no node selected, only global actions are offered.
        /// </summary>
        private void AddButtonClick(object sender, RoutedEventArgs e)
        {
            string folderId = null;

            if (this.folderPickerTree.SelectedNode != null)
            {
                folderId = this.folderPickerTree.SelectedNode.Model.FolderID;
            }

            SilverDispatcher.StartThread<string>(this.BuildActions, folderId);
        }

        private void BuildActions(string folderId)
        {
            ActionHeader[] headers = new ActionHeader[]{};

            // Global headers are always fetched. Folder-specific headers are fetched only for a
            // selected folder, otherwise the empty array stands.
            var globalheaders = SilverServices.CommonActionService.GetGlobalActionHeaders(SilverServices.Context, new EntityActionType[1]);
            if (folderId != null)
            {
                headers = SilverServices.CommonActionService.GetActionHeadersForAnyEntity(SilverServices.Context, new EntityActionType[1], typeof(Folder).FullName, folderId);
            }
            SilverDispatcher.Send(this.ShowAddActions, globalheaders, headers, folderId);
        }

        /// <summary>
        /// Global actions come first and item actions second. A separator is added only when both
        /// groups are present.
        /// </summary>
        private void ShowAddActions(ActionHeader[] globalActions, ActionHeader[] itemActions, string folderId)
        {
            List<ContextMenuItem> list = new List<ContextMenuItem>();

            if (globalActions.Length > 0)
            {
                list.AddRange(BuildMenuItemsForFolder(globalActions, null));
            }

            if (itemActions.Length > 0)
            {
                if (list.Count > 0)
                {
                    list.Add(ContextMenuItem.SeparatorItem);
                }
                list.AddRange(BuildMenuItemsForFolder(itemActions, folderId));
            }

            ContextMenuView contextMenu = new ContextMenuView(list)
            {
                StickTo = GlobalRelativePoint.Create(this.AddButton, double.NaN, 23, 0.0, double.NaN),
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Top,
                AutoCloseMenu = true,
                AutoHideMenu = true
            };
            contextMenu.Show();
        }
        private static ContextMenuItem[] BuildMenuItemsForFolder(ActionHeader[] actions, string folderId)
        {
            if (null == actions)
                return null;

            // Keeps only actions that add a root or sub folder, ordered by Order and then Name.
            // Each menu item runs its own action against folderId, which is null for global
            // actions.
            var menuitem =
                from a in actions
                orderby a.Order, a.Name
                where a.IsAddRootFolderWithBehavior || a.IsAddSubFolderWithBehavior
                select new ContextMenuItem(
                    a.Name, 
                    NorbeTix.UI.Themes.ThemeManager.Instance.GetThemedImageByKey("ActionRun"), delegate(ContextMenuItem item)
                    {
                        ActionHelper.ExecuteCommand(a, SilverServices.Context, typeof(Folder).FullName, folderId, folderId);
                    }, false);


            return menuitem.ToArray();
        }
        /// <summary>
        /// Tab index 0 is treated as the browse view, and any other index as the search view.
        /// Re-running that view's selection handler makes SelectedFolderId, the OK state and the
        /// path text match the tab now shown.
        /// </summary>
        private void OnMainTabSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (MainTabControl.SelectedIndex == 0)
            {
                this.folderPickerTree_SelectionChanged(this, EventArgs.Empty);
            }
            else
            {
                this.displayfolderList_SelectionChanged(this, null);
            }
        }
    }
}
