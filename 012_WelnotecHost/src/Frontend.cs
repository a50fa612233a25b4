/*
 * The main portal shell. It wires the top bar, portal bar and pinned folders to toggle methods,
 * and each toggle shows exactly one side panel: folders, search, portal actions, recent or
 * favourites. The Controller setter hands one IFrontendController to every child view and follows
 * its chrome setting changes, which decide whether the left bar and folder panel are visible.
 * RefreshGridSplitter runs after each panel change, so that the side column and splitter collapse
 * or come back together with the panel host. A file dropped on the control starts the current
 * folder's file action.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NorbeTix.UI;
using NorbeTix.UI.Actions;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Themes;
using DecisionsFramework.SL;
using Welnotec.Core;
using Welnotec.Host.Views;
using DecisionsFramework.ServiceLayer.Actions;
using Welnotec.Host.NavigationData;
using Welnotec.Host.LocalServices;

namespace Welnotec.Host
{
    public partial class Frontend :
        UserControl, IProvider<ContentView>
    {
        /// <summary>
        /// Shared with every child view through the Controller setter. Null until the setter is
        /// called.
        /// </summary>
        private IFrontendController controller;
        /// <summary>
        /// Keeps the side column's width while it is collapsed, so it can be restored when the
        /// panel is shown again.
        /// </summary>
        private GridLength? storedGridLength = null;

        public Frontend()
        {
            // Users who may not use the portal are sent to a server page carrying their email
            // address. The constructor then returns before any controls are created or wired.
            if (AccountService.Instance.Account.CanUsePortal == false)
            {
                Uri University_Portal_Cannot_Access = new Uri(string.Format("{0}/CannotUsePortal.aspx?UserEmail={1}", SilverApplication.ApplicationBaseURL, AccountService.Instance.Account.EmailAddress), UriKind.RelativeOrAbsolute);
                NavigationService.Instance.NavigateToUri(University_Portal_Cannot_Access, false);
                return;
            }
            this.InitializeComponent();
            string theme = ThemeManager.Instance.GetThemeString("TopBarView");
            // Falls back to "CompactTopBar" when the theme names no top bar style. The style is
            // applied only if that key exists.
            if (theme == null)
            {
                theme = "CompactTopBar";
            }
            if (ThemeManager.Instance.IsKeyDefined(theme))
                ThemeManager.SetStyleKey(this.TopBar, theme);
            this.TopBar.ShowFoldersAction = ToggleFoldersVisibility;
            this.TopBar.ShowAdvancedSearchAction = ToggleAdvancedSearchVisibility;
            this.PortalBar.ShowFoldersAction = ToggleFoldersVisibility;
            this.PortalBar.ShowAdvancedSearchAction = ToggleAdvancedSearchVisibility;
            this.PortalBar.ShowPortalAction = TogglePortaActionsVisibility;
            this.PortalBar.ShowRecentFoldersAction = ToggleRecentFoldersVisibility;
            this.PinnedFolders.ShowAllPinnedFoldersAction = TogglePinnedFoldersVisibility;
            this.AllowDrop = true;
            this.FolderTreeView.TreeRootNavigationItem = NavigationItemStorage.Root;
            this.RecentFoldersView.TreeRootNavigationItem = NavigationItemStorage.Recent;
            this.FavoriteFoldersView.TreeRootNavigationItem = NavigationItemStorage.Favorites;
            // The advanced folder view is initialized only when the workflow catalog flag is on.
            // The same flag decides which folder view ToggleFoldersVisibility shows.
            if (this.ShowAdvancedFolderView)
            {
                this.advancedFolderView.Initialize();
            }
            this.Loaded += this.OnLoaded;
        }

        private bool ShowAdvancedFolderView
        {
            get { return NavigationItemStorage.ShowWorkflowCatalog; }
        }

        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);
            try
            {
                // Silverlight hands the files; WPF their paths.
                FileInfo[] fi = e.Data.GetData(DataFormats.FileDrop) as FileInfo[] ?? (e.Data.GetData(DataFormats.FileDrop) as string[] ?? new string[0]).Select(p => new FileInfo(p)).ToArray();
                // Only the first dropped file is used. Any later files are ignored.
                var file = (fi ?? new FileInfo[] { }).FirstOrDefault();
                if (file != null)
                    this.DropFile(file);
            }
            catch (Exception ex)
            {
                SilverErrorPopup.ShowExeption("Error processing drop.", ex);
            }
        }
        
        internal static FileInfo DropedFile { get; set; }

        /// <summary>
        /// Does nothing without a controller. When called on the UI thread, it starts itself again
        /// on a background thread, and the else branch does the work there.
        /// </summary>
        private void DropFile(FileInfo file)
        {
            if (this.Controller == null)
                return;

            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread<FileInfo>(DropFile, file);
            }
            else
            {
                try
                {
                    NavigationItem item = NavigationItemStorage.GetNavigationItemById(this.Controller.CurrentFolderId);
                    ActionHeader[] headers = null;
                    if (item != null)
                        headers = item.GetActionHeaders();

                    // Prefers an action that asks for title, description and file. It falls back
                    // to a plain get-file action. If the folder offers neither, or the folder item
                    // is not found, the drop is dropped silently.
                    ActionHeader header = (headers ?? new ActionHeader[] { }).FirstOrDefault(a => a.IsGetTitleDescriptionAndFileAction);
                    if (header == null)
                    {
                        header = (headers ?? new ActionHeader[] { }).FirstOrDefault(a => a.IsGetFileAction);
                    }
                    if (header != null)
                    {
                        // The file is kept in this internal static property before the action
                        // runs. The action is then executed back on the UI thread with the folder
                        // item's class, entity and folder ids.
                        DropedFile = file;
                        SilverDispatcher.Send<ActionHeader, NavigationItem>(
                            (a, i) => { ActionHelper.ExecuteCommand(a, SilverServices.Context, i.EntityClassName, i.EntityId, i.FolderId); },
                            header, item);
                    }
                }
                catch (Exception ex)
                {
                    SilverErrorPopup.ShowExeption("Error processing drop.", ex);
                }
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribes at once, so this setup runs only on the first Loaded event.
            this.Loaded -= this.OnLoaded;
            this.RefreshGridSplitter();
            SilverDispatcher.StartThread(delegate
            {
                // Focus is set half a second later from a background thread. Keyboard input, such
                // as the Escape handled in OnKeyDown, needs focus to reach this control.
                Thread.Sleep(500);
                SilverDispatcher.Send(delegate
                {
                    this.Focus();
                });
            });
            ISilverLayerManager layerManager = Application.Current.RootVisual as ISilverLayerManager;
            if (layerManager != null)
                layerManager.ShouldShowInlinePageDesigner += this.OnLayerManagerShouldShowInlinePageDesigner;
            // The handler is detached while the start-up view is chosen, so these programmatic
            // changes do not run OnPortalBarCurrentViewChanged. It is attached again at the end.
            this.PortalBar.CurrentViewChanged -= OnPortalBarCurrentViewChanged;
            this.PortalBar.CurrentView = CurrentViewPanel.None;
            // Without a controller or chrome setting, show stays true. With a setting, only
            // NoneButDefaultIsFolderTree keeps it true. Either way the portal setting
            // ShowFolderTreeAtStartup can still turn it off.
            var show = true;
            if (this.controller != null)
            {
                if (this.controller.HasChromeSetting)
                {
                    if (this.controller.ChromeSetting == ChromeSetting.NoneButDefaultIsFolderTree)
                        show = true;
                    else
                        show = false;
                    if (
                        this.controller.ChromeSetting == ChromeSetting.FullChromeBut1TabAndNoSidebar ||
                        this.controller.ChromeSetting == ChromeSetting.FullChromeButSingleTabAndNoSidebar
                    )
                    {
                        this.LeftBar.Visibility = Visibility.Collapsed;
                    }
                }
            }
            show &= PortalSettingsServiceHelper.ShowFolderTreeAtStartup;
            if (show)
            {
                this.PortalBar.CurrentView = CurrentViewPanel.Folders;
                this.ToggleFoldersVisibility();
            }
            this.PortalBar.CurrentViewChanged += OnPortalBarCurrentViewChanged;
        }

        /// <summary>
        /// Choosing no panel on the portal bar hides the panel host. The splitter refresh then
        /// collapses the side column.
        /// </summary>
        private void OnPortalBarCurrentViewChanged(object sender, EventArgs e)
        {
            this.panelHost.Visibility = this.PortalBar.CurrentView == CurrentViewPanel.None
                                            ? Visibility.Collapsed
                                            : Visibility.Visible;
            this.RefreshGridSplitter();
        }

        private void OnLayerManagerShouldShowInlinePageDesigner(object sender, EventArgs e)
        {
            // A portal left by a restart (no controller) opens no designer.
            if (this.controller != null && this.ContentView != null)
                this.ContentView.ShowInlineDesigner();
        }

        internal void UpdateMenuItems(string folderId)
        {
            this.TopBar.UpdateMenuItems(folderId);
        }

        internal bool IsFolderLoadedInTree(string folderId) { return this.FolderTreeView.IsFolderNodeModelLoaded(folderId); }

        private void OnControllerChromeSettingChanged(object sender, ChromeSettingEventArgs e)
        {
            this.UpdateChromeSetting(e.HasSetting, e.ChromeSetting);
        }

        /// <summary>
        /// With no setting: left bar shown and folders panel selected. With None: left bar hidden
        /// and no panel. With the two single-tab, no-sidebar settings: left bar hidden. With any
        /// other setting: left bar shown. For every setting except None, the panel is Folders only
        /// for NoneButDefaultIsFolderTree, and otherwise none.
        /// </summary>
        private void UpdateChromeSetting(bool hasSetting, ChromeSetting chromeSetting)
        {
            if (hasSetting)
            {
                if (chromeSetting == ChromeSetting.None)
                {
                    this.LeftBar.Visibility = Visibility.Collapsed;
                    this.PortalBar.CurrentView = CurrentViewPanel.None;
                }
                else
                {
                    if (chromeSetting == ChromeSetting.FullChromeBut1TabAndNoSidebar ||
                        chromeSetting == ChromeSetting.FullChromeButSingleTabAndNoSidebar)
                    {
                        this.LeftBar.Visibility = Visibility.Collapsed;
                    }
                    else
                        this.LeftBar.Visibility = Visibility.Visible;
                    if (chromeSetting == ChromeSetting.NoneButDefaultIsFolderTree)
                        this.PortalBar.CurrentView = CurrentViewPanel.Folders;
                    else
                        this.PortalBar.CurrentView = CurrentViewPanel.None;
                }
            }
            else
            {
                this.LeftBar.Visibility = Visibility.Visible;
                this.PortalBar.CurrentView = CurrentViewPanel.Folders;
            }
        }
        public IFrontendController Controller
        {
            get { return this.controller; }
            set
            {
                // The handler is taken off the old controller before the swap, so a replaced
                // controller no longer drives this view's chrome. Null is accepted, and it is
                // passed on to every child view.
                if (controller != null)
                    controller.ChromeSettingChanged -= this.OnControllerChromeSettingChanged;
                this.controller = value;
                this.TopBar.Controller = this.controller;
                this.PortalBar.Controller = this.controller;
                this.FolderTreeView.Controller = this.controller;
                this.advancedFolderView.SetupController(this.controller);
                this.advancedSearch.Controller = this.controller;
                this.portalActionsView.Controller = this.controller;
                this.RecentFoldersView.Controller = this.controller;
                this.FavoriteFoldersView.Controller = this.controller;
                
                if (controller != null)
                    controller.ChromeSettingChanged += this.OnControllerChromeSettingChanged;
            }
        }

        #region Folder Show/Hide

        /// <summary>
        /// Each toggle makes the panel host visible, collapses the other panels, clears the pinned
        /// "more" selection and ends with RefreshGridSplitter. Here either the advanced view or the
        /// tree is shown, depending on the catalog flag.
        /// </summary>
        private void ToggleFoldersVisibility()
        {
            this.panelHost.Visibility = Visibility.Visible;
            this.advancedSearch.Visibility = Visibility.Collapsed;
            this.portalActionsView.Visibility = Visibility.Collapsed;
            this.RecentFoldersView.Visibility = Visibility.Collapsed;
            this.FavoriteFoldersView.Visibility = Visibility.Collapsed;
            this.PinnedFolders.ToggleMoreItemsSelection(false);
            if (this.ShowAdvancedFolderView)
                this.advancedFolderView.Visibility = Visibility.Visible;
            else
                this.FolderTreeView.Visibility = Visibility.Visible;
            this.RefreshGridSplitter();
        }

        private void ToggleAdvancedSearchVisibility()
        {
            this.panelHost.Visibility = Visibility.Visible;
            this.FolderTreeView.Visibility = Visibility.Collapsed;
            this.advancedFolderView.Visibility = Visibility.Collapsed;
            this.portalActionsView.Visibility = Visibility.Collapsed;
            this.RecentFoldersView.Visibility = Visibility.Collapsed;
            this.FavoriteFoldersView.Visibility = Visibility.Collapsed;
            this.PinnedFolders.ToggleMoreItemsSelection(false);
            this.advancedSearch.Visibility = Visibility.Visible;
            // The search types are refreshed each time the search panel opens.
            this.advancedSearch.RefreshTypes();
            this.RefreshGridSplitter();
        }

        private void TogglePortaActionsVisibility()
        {
            this.panelHost.Visibility = Visibility.Visible;
            this.advancedSearch.Visibility = Visibility.Collapsed;
            this.FolderTreeView.Visibility = Visibility.Collapsed;
            this.advancedFolderView.Visibility = Visibility.Collapsed;
            this.RecentFoldersView.Visibility = Visibility.Collapsed;
            this.FavoriteFoldersView.Visibility = Visibility.Collapsed;
            this.PinnedFolders.ToggleMoreItemsSelection(false);
            this.portalActionsView.Visibility = Visibility.Visible;
            this.portalActionsView.Refresh();
            this.RefreshGridSplitter();
        }

        private void ToggleRecentFoldersVisibility()
        {
            this.panelHost.Visibility = Visibility.Visible;
            this.advancedSearch.Visibility = Visibility.Collapsed;
            this.FolderTreeView.Visibility = Visibility.Collapsed;
            this.advancedFolderView.Visibility = Visibility.Collapsed;
            this.portalActionsView.Visibility = Visibility.Collapsed;
            this.FavoriteFoldersView.Visibility = Visibility.Collapsed;
            this.PinnedFolders.ToggleMoreItemsSelection(false);
            // The recent list is reloaded before it becomes visible.
            this.RecentFoldersView.ReloadAndSelect();
            this.RecentFoldersView.Visibility = Visibility.Visible;
            this.RefreshGridSplitter();
        }

        private void TogglePinnedFoldersVisibility()
        {
            this.panelHost.Visibility = Visibility.Visible;
            this.advancedSearch.Visibility = Visibility.Collapsed;
            this.FolderTreeView.Visibility = Visibility.Collapsed;
            this.advancedFolderView.Visibility = Visibility.Collapsed;
            this.portalActionsView.Visibility = Visibility.Collapsed;
            this.RecentFoldersView.Visibility = Visibility.Collapsed;
            // This toggle really does toggle. A second call while favourites are shown sets the
            // view to None and collapses the favourites panel. The panel host itself is left
            // visible.
            if (this.PortalBar.CurrentView != CurrentViewPanel.Favorites)
            {
                this.PortalBar.CurrentView = CurrentViewPanel.Favorites;
                this.PinnedFolders.ToggleMoreItemsSelection(true);
                this.FavoriteFoldersView.Visibility = Visibility.Visible;
            }
            else
            {
                this.PortalBar.CurrentView = CurrentViewPanel.None;
                this.PinnedFolders.ToggleMoreItemsSelection(false);
                this.FavoriteFoldersView.Visibility = Visibility.Collapsed;
            }
            this.RefreshGridSplitter();
        }

        /// <summary>
        /// Acts only on a change of state, judged by the splitter's visibility. For example, with
        /// the column at 300 px, hiding stores 300 and sets width 0 and MinWidth 0. Showing again
        /// restores 300, clears the store and sets MinWidth 150. A first show, with nothing stored,
        /// uses 250 px.
        /// </summary>
        private void RefreshGridSplitter()
        {
            var show = this.panelHost.Visibility == Visibility.Visible;
            if (show && this.splitter.Visibility == Visibility.Collapsed)
            {
                this.splitter.Visibility = Visibility.Visible;
                this.contentPanel.ColumnDefinitions[0].Width = this.storedGridLength.HasValue
                                                                   ? this.storedGridLength.Value
                                                                   : new GridLength(250, GridUnitType.Pixel);
                this.storedGridLength = null;
                this.contentPanel.ColumnDefinitions[0].MinWidth = 150;
            }
            else if (!show && this.splitter.Visibility == Visibility.Visible)
            {
                this.splitter.Visibility = Visibility.Collapsed;
                this.storedGridLength = this.contentPanel.ColumnDefinitions[0].Width;
                this.contentPanel.ColumnDefinitions[0].Width = new GridLength(0, GridUnitType.Pixel);
                this.contentPanel.ColumnDefinitions[0].MinWidth = 0;
            }
            // The content's left margin shrinks to 2 when the splitter is visible and returns to 5
            // when it is hidden.
            if (this.splitter.Visibility == Visibility.Visible)
                this.ContentView.Margin = new Thickness(2, 5, 5, 5);
            else
                this.ContentView.Margin = new Thickness(5);

        }

        #endregion

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Escape is marked handled and never reaches the base class. It switches the toolbar
            // to navigation mode when a controller is set. Other keys go to the base class.
            if (e.Key == Key.Escape)
            {
                e.Handled = true;
                if (this.Controller != null)
                    this.Controller.ToolbarMode = ToolbarMode.Navigation;
            }
            else
                base.OnKeyDown(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
        }

        /// <summary>
        /// Implements IProvider&lt;ContentView&gt; by handing out the shell's content view.
        /// </summary>
        public ContentView GetProvidedStuff()
        {
            return this.ContentView;
        }
    }
}
