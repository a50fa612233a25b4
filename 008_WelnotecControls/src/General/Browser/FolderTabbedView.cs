/*
 * Fills a host tab control with tabs for a folder's portal pages and tracks the tabs it adds by
 * name, so that only those tabs are loaded, disposed or removed. AddTabs gets tabs from BuildTabs,
 * hooks the selection handler and selects the tab matching PageName. Content is created lazily
 * when a tab is selected: the browse tab gets a FolderGridView loaded by a background worker, and
 * other tabs get a DisposableContentControl filled by the designer service. A deselected owned tab
 * has its disposable content disposed. RemoveTabs unhooks the handler and removes and disposes the
 * owned tabs; FolderViewData must be set before AddTabs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.ServiceLayer.Services.Folder;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.Workers;
using NorbeTix.UI.LocalServices;
using DecisionsFramework.SL;
using System.Windows;
using System.Windows.Controls;

namespace Welnotec.Controls.General.Browser
{
    public class FolderTabbedView
    {
        public SilverTabControl TabsHost { get; set; }
        public FolderViewData FolderViewData { get; set; }
        public string FolderId { get; set; }
        public string PageName { get; set; }
        public bool ShowAlternateViews { get; set; }
        public DataPair[] PageParameters { get; set; }
        public bool CacheBrowserData { get; set; }
        /// <summary>
        /// False when FolderViewData is null.
        /// </summary>
        public bool ShowBrowser { get { return FolderViewData?.ShowBrowseView ?? false; } }
        public string PageTabNamePrefix { get; set; }
        public string BrowseTabName { get; set; }
        /// <summary>
        /// Names of the tabs this instance added; any other tabs in the host are left alone by
        /// every method here.
        /// </summary>
        private List<string> ownedTabs = new List<string>();

        public FolderTabbedView()
        {
            ownedTabs = new List<string>();
        }

        public void AddTabs()
        {
            // Without a host AddTabs does nothing, not even hook the handler.
            if (TabsHost == null)
                return;
            // Hooked before tabs are added, so the selection made at 56 reaches
            // OnSelectedTabChanged and creates the content of the chosen tab; RemoveTabs unhooks
            // it.
            TabsHost.SelectionChanged += OnSelectedTabChanged;
            var tabsToAdd = BuildTabs();
            foreach (var t in tabsToAdd)
            {
                // A fresh GUID name ties each tab to this view, since headers can repeat and
                // cannot identify ownership (WPF names take no hyphens nor a leading digit).
                t.Name = "t" + Guid.NewGuid().ToString("N");
                this.ownedTabs.Add(t.Name);
                TabsHost.Items.Add(t);
            }
            // This fallback runs after BuildTabs, so BuildTabs saw the caller's PageName; the
            // result may stay null when FolderViewData or its default is null, and then no tab is
            // selected here.
            if (string.IsNullOrEmpty(PageName))
                PageName = GetDefaultPageName(FolderViewData);
            if (PageName != null)
                foreach (TabItem item in TabsHost.Items.Cast<TabItem>())
                {
                    // The first tab whose Tag page has this ViewPageName wins. For example,
                    // PageName "Reports" selects the tab tagged with page "Reports", and setting
                    // IsSelected raises SelectionChanged, which builds its content.
                    if ((item.Tag as SilverlightPortalPage)?.ViewPageName == PageName)
                    {
                        item.IsSelected = true;
                        break;
                    }
                }
            // The count includes tabs not owned by this view, so the header shows with two or more
            // items in total.
            TabsHost.ShowTabHeader = TabsHost.Items.Count > 1;
        }

        public void RemoveTabs()
        {
            if (TabsHost == null)
                return;
            TabsHost.SelectionChanged -= OnSelectedTabChanged;
            // Copied to an array because the loop removes items from the collection it would
            // otherwise be enumerating.
            var tabArray = TabsHost.Items.Cast<TabItem>().ToArray();
            foreach (var t in tabArray)
            {
                if (ownedTabs.Contains(t.Name))
                {
                    TabsHost.Items.Remove(t);
                    this.ownedTabs.Remove(t.Name);
                    // Removal alone does not dispose; a DisposableContentControl here also
                    // disposes the page inside it.
                    if (t.Content is IDisposable)
                        (t.Content as IDisposable).Dispose();
                    t.Content = null;
                }
            }
            ownedTabs.Clear();
        }

        public void RefreshBrowserTab()
        {
            // Searches every tab in the host, owned or not. Because content is created on
            // selection, there is nothing to refresh until the browse tab has been selected once;
            // TabsHost must be set.
            TabItem browserTab = TabsHost.Items.Cast<TabItem>().FirstOrDefault(item => item.Content is FolderGridView);
            if (browserTab == null)
                return;
            if (browserTab.Content is FolderGridView)
                SilverDispatcher.StartSafeThread((browserTab.Content as FolderGridView).Refresh);
        }

        private void OnSelectedTabChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selectors inside the tabs raise SelectionChanged too (it bubbles in WPF).
            if (e.OriginalSource != TabsHost)
                return;
            // Dropping the content of a deselected tab means that reselecting it rebuilds the
            // content. Content that is not IDisposable stays on the tab, and InitializeContent can
            // reuse it.
            foreach (TabItem tabItem in e.RemovedItems.Cast<TabItem>())
            {
                if (!ownedTabs.Contains(tabItem.Name))
                    continue;
                if ((tabItem.Content != null) && (tabItem.Content is IDisposable))
                {
                    (tabItem.Content as IDisposable).Dispose();
                    tabItem.Content = null;
                }
            }
            foreach (TabItem tabItem in e.AddedItems.Cast<TabItem>())
            {
                if (!ownedTabs.Contains(tabItem.Name))
                    continue;
                InitializeContent(tabItem);
            }
        }

        private void InitializeContent(TabItem tabItem)
        {
            // The browse tab is recognised only by header text, the same BrowseTabName that
            // BuildPageTab assigns to the portal's browse page.
            if ((tabItem.Header as string) == BrowseTabName)
            {
                var contentControl = tabItem.Content as FolderGridView;
                bool preserveCache = false;

                if (contentControl == null)
                {
                    contentControl = new FolderGridView { FolderId = FolderId }
                    ;
                    tabItem.Content = contentControl;
                }
                else
                {
                    // A reused grid counts as cached only if it was built for the current
                    // FolderId.
                    preserveCache = contentControl.FolderId == FolderId;
                }

                // Loading is skipped only when the grid is reused for the same folder and
                // CacheBrowserData is true. For example, with caching on, a grid for folder A is
                // reused for A, but it reloads once FolderId becomes B; a new grid always loads.
                if (!preserveCache || !CacheBrowserData)
                {
                    var worker = new BackgroundWorker() { CanCloseWhenCrashed = true };
                    // Once loading completes, the worker is closed through SilverDispatcher.Send.
                    worker.Completed += (s, a) => SilverDispatcher.Send(() => worker.Close());
                    worker.Show();
                    worker.Start(contentControl.InitializeAsync);
                }
            }
            else
            {
                // A new container on each selection; the one before it was disposed when its tab
                // was deselected. The stretch alignments let the presented page fill the tab.
                var contentControl = new DisposableContentControl { VerticalContentAlignment = VerticalAlignment.Stretch, HorizontalContentAlignment = HorizontalAlignment.Stretch };
                tabItem.Content = contentControl;
                var page = tabItem.Tag as SilverlightPortalPage;
                // page is null when the Tag is not a SilverlightPortalPage.
                LocalServicesHelper.DesignerService.PresentPage(contentControl, FolderId, page, false, PageParameters);
            }
        }

        /// <summary>
        /// Virtual, so subclasses can supply other tabs. With ShowAlternateViews there is one tab
        /// per page, in Order. Otherwise there is a single tab for the page named PageName, or the
        /// first page by Order, or none if the folder has no pages.
        /// </summary>
        public virtual IEnumerable<TabItem> BuildTabs()
        {
            List<TabItem> tabs = new List<TabItem>();

            if (ShowAlternateViews)
                foreach (SilverlightPortalPage page in GetPortalPages(FolderViewData))
                    tabs.Add(BuildPageTab(page));
            else
            {
                IEnumerable<SilverlightPortalPage> portalPages = GetPortalPages(FolderViewData);
                SilverlightPortalPage pageToShow = portalPages.FirstOrDefault(page => page.ViewPageName == PageName);
                if (pageToShow == null)
                    pageToShow = portalPages.FirstOrDefault();
                if (pageToShow != null)
                    tabs.Add(BuildPageTab(pageToShow));
            }

            return tabs;
        }

        private TabItem BuildPageTab(SilverlightPortalPage page)
        {
            // The browse page gets the BrowseTabName header, which InitializeContent uses to give
            // it a grid. Other pages get prefix plus name, e.g. "View: " and "Summary" become
            // "View: Summary".
            if (page.ViewPageName == LocalServicesHelper.PortalSettingsService.PortalSettings.BrowsePageName)
                return new TabItem { Header = BrowseTabName, Tag = page };
            return new TabItem { Header = PageTabNamePrefix + page.ViewPageName, Tag = page };
        }

        private static IEnumerable<SilverlightPortalPage> GetPortalPages(FolderViewData folderViewData)
        {
            // Null Pages counts as empty, and entries that are not SilverlightPortalPage are
            // dropped. The sort is ascending and stable, so equal Order values keep their source
            // order; folderViewData itself must not be null.
            return (folderViewData.Pages ?? new DecisionsFramework.ServiceLayer.Services.Folder.ViewPageData[] { }).OfType<SilverlightPortalPage>().OrderBy(p => p.Order);
        }

        private static string GetDefaultPageName(FolderViewData folderViewData)
        {
            if (folderViewData == null)
                return null;
            return folderViewData.DefaultPageName;
        }
    }
}
