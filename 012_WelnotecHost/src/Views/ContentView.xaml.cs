/*
 * Hosts the main content area and switches it between an empty placeholder, a folder browser and a
 * presented portal page, driven by navigation and folder-change messages from the notification
 * bus. The bus handlers run on background threads: they read ActualWidth through SilverDispatcher,
 * look up the folder's portal page in NavigationItemStorage, reset and refill the current-page
 * fields, then either show the browser through BrowseFolder or hand the page to
 * PagePresenterFactory through ShowPage. The inBrowseMode flag and the current folder, page,
 * configuration and action fields are shared by every path. They decide whether later folder
 * changes, component refreshes and context-menu queries act at all. An inline designer opens only
 * over a preview surface, and at most one is tracked at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.ServiceModel;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.ServiceLayer.Services.Folder;
using NorbeTix.UI;
using NorbeTix.UI.LocalServices;
using Welnotec.Host.LocalServices;
using NorbeTix.UI.Actions;
using DecisionsFramework.SL;
using DecisionsFramework.Utilities.Messaging;
using DecisionsFramework.ServiceLayer.Services.Portal;
using Welnotec.Host.NavigationData;
using Welnotec.Core;
using NorbeTix.UI.Controls;
using DecisionsFramework.ServiceLayer.Actions;

namespace Welnotec.Host.Views
{
    public partial class ContentView : ContentControl
    {
        /// <summary>
        /// Ids returned by the two bus subscriptions; UnsubscribeFromNotifications hands them back
        /// and then leaves an empty array.
        /// </summary>
        string[] listenerIds = null;

        /// <summary>
        /// True while the folder browser is the content as set by BrowseFolder; cleared whenever a
        /// page or the empty content is shown.
        /// </summary>
        bool inBrowseMode = false;
        /// <summary>
        /// Current-page fields are filled by SetCurrentPage and reset at the start of each
        /// navigation that is not skipped.
        /// </summary>
        string currentPageId = null;
        string currentFolderId;
        string currentPageName = null;
        string currentConfigurationId = null;
        IEnumerable<ActionHeader> currentPageActions = null;
        /// <summary>
        /// Copy of the last navigation's parameters, never null after the first navigation, passed
        /// to every page presentation.
        /// </summary>
        DataPair[] pageParameters;

        private static object syncLock = new object();
        private Stack<NavigationCompletedMessage> messagesStack = new Stack<NavigationCompletedMessage>();

        #region constructor and properties
        /// <summary>
        /// EmptyContent is created before ShowEmptyContent runs, because that method assigns it as
        /// the content.
        /// </summary>
        public ContentView()
        {
            InitializeComponent();

            this.EmptyContent = new EmptyContent();
            SubscribeToNotifications();
            ShowEmptyContent();
        }

        /// <summary>
        /// Any content replacement gives an outgoing preview surface its Cleanup call, including
        /// the null assignment made at the start of each navigation.
        /// </summary>
        protected override void OnContentChanged(object oldContent, object newContent)
        {
            if (oldContent is Designers.Forms.PreviewSurface)
                ((Designers.Forms.PreviewSurface)oldContent).Cleanup();

            base.OnContentChanged(oldContent, newContent);
        }

        public EmptyContent EmptyContent { get; private set; }
        public FolderBrowser FolderBrowser { get; private set; }

        #endregion

        #region Notification bus

        public void SubscribeToNotifications()
        {
            // Both handlers run on a background thread; the content methods send their UI work
            // through the dispatcher.
            listenerIds = new string[]
            {
                NotificationsHelper.Instance.SubscribeToNotificationBus<NavigationCompletedMessage>(KnownNotificationBuses.NavigationNotificationBus, UpdateContent, MessageThreadOption.BackgroundThread),
                NotificationsHelper.Instance.SubscribeToNotificationBus<FolderChangedMessage>(KnownNotificationBuses.FolderNotificationBus, OnFolderChanged, MessageThreadOption.BackgroundThread)
            };
        }

        /// <summary>
        /// Only a change to the folder currently shown as a page triggers a reload, through the
        /// string overload of UpdateContent.
        /// </summary>
        private void OnFolderChanged(FolderChangedMessage message)
        {
            // The folder browser refreshes itself on this message.
            if (message.FolderId == currentFolderId && !inBrowseMode)
                UpdateContent(message.FolderId);
        }

        /// <summary>
        /// After this call a second unsubscribe passes an empty id list.
        /// </summary>
        public void UnsubscribeFromNotifications()
        {
            NotificationsHelper.Instance.UnsubscribeFromNotificationBus( listenerIds );
            listenerIds = new string[] { };
        }
        #endregion

        #region Content

        /// <summary>
        /// Main navigation handler: resolves the page, skips repeats of the current page, resets
        /// state, then shows a browser, a page or the empty content.
        /// </summary>
        internal void UpdateContent(NavigationCompletedMessage message)
        {
            // Nothing to do without a message, or when the new content is supposed to be 
            // a window rather than replacing the content.
            if (message == null || message.ShowInWindow)
                return;

            // A message without a folder clears everything, including the browser's folder and
            // rows.
            if (string.IsNullOrEmpty(message.FolderId))
            {
                SilverDispatcher.Send(() => ShowEmptyContent());
                return;
            }

            // The width is read on the UI thread through the dispatcher and passed to the page
            // lookup; double.MaxValue is passed if the read has not set it.
            double contentWidth = double.MaxValue;
            SilverDispatcher.Send(() =>
            {
                contentWidth = this.ActualWidth;
            });
            // The resolved page's name overwrites message.PageName, so a message with a null
            // PageName is compared below under the name of whatever page the storage returns.
            SilverlightPortalPage page = NavigationItemStorage.GetPortalPage(message.FolderId, message.PageName, contentWidth);
            if (page != null)
                message.PageName = page.ViewPageName;

            // Same folder and same page with no parameters is a repeat and is ignored; e.g. folder
            // "A", page "P" with one parameter still passes and re-presents the page.
            if (message.FolderId == currentFolderId && message.PageName == currentPageName && (message.PageParameters == null || message.PageParameters.Length == 0))
                return;

            // Nulling the content first removes and cleans up the old page before the state is
            // reset, so a lookup that finds nothing leaves no stale page actions behind.
            SilverDispatcher.Send( () => {
                Content = null;
                inBrowseMode = false;
            });
            currentPageId = null;
            currentPageName = null;
            currentPageActions = null;
            currentConfigurationId = null;
            currentFolderId = message.FolderId;


            // A null parameter list becomes an empty array, so presentation never receives null
            // from here.
            List<DataPair> pp = new List<DataPair>();
            if( message.PageParameters != null )
                pp.AddRange( message.PageParameters );
            pageParameters = pp.ToArray();

            bool isFolderMessage = string.IsNullOrEmpty(message.FolderId);
            if (isFolderMessage)
            {
                SilverDispatcher.Send(() => ShowEmptyContent());
            }
            else
            {
                // The browser is chosen either on request or when the resolved page name equals
                // the configured browse page name.
                bool isBrowse = message.ShowBrowser || PortalSettingsServiceHelper.BrowsePageName.Equals(message.PageName);

                if (isBrowse)
                {
                    SilverDispatcher.Send<string>(BrowseFolder, message.FolderId);
                }
                else if (page != null)
                {
                    // Clearing the browser's folder means its entity and folder handlers no longer
                    // match the folder that was browsed before.
                    if (this.FolderBrowser != null)
                        this.FolderBrowser.FolderId = null;

                    inBrowseMode = false;
                    // The cache flag is read before SetCurrentPage and forwarded to the presenter.
                    bool isCached = CachingService.Instance.IsFolderDataCached(page.ConfigurationStorageID);
                    SetCurrentPage(page);

                    ShowPage(message.FolderId, page, isCached);
                }
                else
                {
                    SilverDispatcher.Send(() => ShowEmptyContent());
                }
            }
        }

        



        /// <summary>
        /// Reload for a changed folder. In browse mode it only refreshes the browser; otherwise it
        /// keeps the shown page if the folder still lists it, or else presents the folder's page
        /// looked up without a name.
        /// </summary>
        internal void UpdateContent(string folderId)
        {
            if (inBrowseMode)
            {
                if (this.FolderBrowser != null)
                    this.FolderBrowser.Refresh();
                return;
            }

            double contentWidth = double.MaxValue;
            SilverDispatcher.Send(() =>
            {
                contentWidth = this.ActualWidth;
            });

            

            // E.g. with page "P" shown and "P" still among the folder's pages, nothing is
            // reloaded.
            if (NavigationItemStorage.GetPortalPages(folderId, contentWidth).Where(spp => spp.ViewPageName == currentPageName).FirstOrDefault() != null)
                return;

            // A null result leaves the current content unchanged.
            SilverlightPortalPage page = NavigationItemStorage.GetPortalPage(folderId, null, contentWidth);
            if (page != null)
            {
                bool isBrowse = PortalSettingsServiceHelper.BrowsePageName.Equals(page.ViewPageName);
                if (isBrowse)
                {
                    SilverDispatcher.Send<string>(BrowseFolder, folderId);
                }
                else if (currentPageName != page.ViewPageName)
                {
                    if (this.FolderBrowser != null)
                        this.FolderBrowser.FolderId = null;

                    inBrowseMode = false;
                    bool isCached = CachingService.Instance.IsFolderDataCached(page.ConfigurationStorageID);
                    SetCurrentPage(page);

                    ShowPage(folderId, page, isCached);
                }
            }
        }

        /// <summary>
        /// Fills name, id and configuration id by page type; a web page sets no configuration id,
        /// and any other type keeps the previous id. Actions are then fetched for whatever id
        /// stands.
        /// </summary>
        private void SetCurrentPage(ViewPageData viewPageData)
        {
            this.currentPageName = viewPageData.ViewPageName;
            if (viewPageData is SilverlightPortalPage)
            {
                var page = (SilverlightPortalPage)viewPageData;
                this.currentPageId = page.ViewPageID;
                this.currentConfigurationId = page.ConfigurationStorageID;
            }
            else if (viewPageData is WebPageViewData)
            {
                var page = (WebPageViewData)viewPageData;
                this.currentPageId = page.WebPageID;
            }
            this.currentPageActions = NavigationItemService.GetNavigationPageActionHeaders(this.currentPageId);
        }

        /// <summary>
        /// Queued with BeginInvoke, so it returns before the page is presented. Presentation errors
        /// go to the error popup instead of the caller, and pageParameters is read when the
        /// delegate runs.
        /// </summary>
        internal void ShowPage(string folderId, ViewPageData data, bool isCached)
        {
            this.Dispatcher.BeginInvoke(() =>
            {
                try
                {
                    PagePresenterFactory.PresentPage(this, folderId, data, isCached, true, pageParameters);
                }
                catch (Exception e)
                {
                    NorbeTix.UI.Controls.SilverErrorPopup.ShowExeption(e);
                }
            });
        }

        /// <summary>
        /// Re-presents the current page as cached, but only in page mode and only when the
        /// registration id equals the current page's configuration id.
        /// </summary>
        internal void RefreshRegisteredComponent(string componentRegistrationId)
        {
            if (inBrowseMode) return;
            if (currentConfigurationId != componentRegistrationId) return;
            double contentWidth = double.MaxValue;
            SilverDispatcher.Send(() =>
            {
                contentWidth = this.ActualWidth;
            });
            // The page is looked up again by the stored folder and page name at the present width.
            ViewPageData data = NavigationItemStorage.GetPortalPage(currentFolderId, currentPageName, contentWidth);
            this.Dispatcher.BeginInvoke(() =>
            {
                PagePresenterFactory.PresentPage(this,
                    currentFolderId, data, true, true, pageParameters);
            }); 
        }


        /// <summary>
        /// Runs on the UI thread and creates the browser lazily. A new folder is loaded with
        /// InitializeAsync and the same folder with Refresh, both on a background thread, and then
        /// the browse page is announced on the frontend bus.
        /// </summary>
        public void BrowseFolder(string folderId)
        {
            if (FolderBrowser == null)
                FolderBrowser = new FolderBrowser();

            Action toDo = null;
            if (FolderBrowser.FolderId != folderId)
            {
                FolderBrowser.FolderId = folderId;
                toDo = FolderBrowser.InitializeAsync;
            }
            else
                toDo = FolderBrowser.Refresh;
            
            // Content and flag change only on entering browse mode; already browsing, only the
            // reload runs.
            if (!inBrowseMode)
            {
                FolderBrowser.AllowToggleHidden = true;
                Content = FolderBrowser;

                inBrowseMode = true;
            }
            if (toDo != null)
            {
                SilverDispatcher.StartThread(toDo);

                NotificationsHelper.Instance.SendNotification(
                       NavigateToFolder.FrontendNotificationBus,
                       new PagePresentedMessage() { PageName = PortalSettingsServiceHelper.BrowsePageName });
            }
        }

        /// <summary>
        /// With createNewFolderBrowser false and show true, FolderBrowser must already exist. This
        /// neither changes inBrowseMode nor loads data.
        /// </summary>
        public void ShowBrowser( bool createNewFolderBrowser, bool show, bool allowToggleHidden = true )
        {
            if (createNewFolderBrowser)
            {
                FolderBrowser = new FolderBrowser()
                {
                    AllowToggleHidden = allowToggleHidden
                };
            }

            if (show)
            {
                FolderBrowser.AllowToggleHidden = allowToggleHidden;
                Content = FolderBrowser;

                NotificationsHelper.Instance.SendNotification(
                       NavigateToFolder.FrontendNotificationBus,
                       new PagePresentedMessage() { PageName = PortalSettingsServiceHelper.BrowsePageName });
            }
        }

        /// <summary>
        /// Resetting the folder and page name keeps the repeat check in UpdateContent from skipping
        /// a later navigation back to the same folder and page.
        /// </summary>
        public void ShowEmptyContent()
        {
            if (this.FolderBrowser != null)
                this.FolderBrowser.Clear();

            currentFolderId = null ;
            currentPageName = null;
            Content = EmptyContent;
            inBrowseMode = false;
        }
        #endregion

        /// <summary>
        /// Returns null in browse mode or when no page id or actions are known; otherwise builds
        /// menu items from the current page's actions.
        /// </summary>
        public ContextMenuItem[] GetSelectedEntityActions()
        {
            ContextMenuItem[] actions = null;
            if (!inBrowseMode && currentPageId != null && currentPageActions != null)
            {
                actions = ContextMenuItemsBuilder.BuildActions(currentPageActions, typeof(PageData).FullName, currentPageId, currentFolderId, true, false, false);
            }

            return actions;
        }

        public string GetSelectedEntityName()
        {
            // Only the page mode returns the name; in browse mode the result is always empty.
            if (inBrowseMode)
                return string.Empty;

            return currentPageName;
        }

        /// <summary>
        /// The open inline designer, or null; it stays set while the designer is only hidden.
        /// </summary>
        Designers.Forms.InlinePageDesigner currentDesigner = null;
        /// <summary>
        /// Opens at most one designer. It does not open when the user's setup forbids it (a null
        /// setup permits it) or when the content is not a preview surface.
        /// </summary>
        internal void ShowInlineDesigner()
        {
            if (currentDesigner != null)
                return;
            UserPortalSetupInfo portalSetupInfo = SilverApplication.Current.UserPortalSetupInfo;
            if (portalSetupInfo != null && !portalSetupInfo.CanUseInlinePageDesigner)
                return;
            if (Content is Designers.Forms.PreviewSurface)
            {
                var pageDesigner = new Designers.Forms.InlinePageDesigner((Designers.Forms.PreviewSurface)this.Content);
                this.currentDesigner = pageDesigner;
                pageDesigner.Closed += OnDesignerClosed;
                pageDesigner.Show();
            }
        }

        /// <summary>
        /// Detaching and clearing the reference lets a new designer open afterwards.
        /// </summary>
        void OnDesignerClosed(object sender, EventArgs e)
        {
            currentDesigner.Closed -= OnDesignerClosed;
            currentDesigner = null;
        }

        /// <summary>
        /// Hiding keeps the reference, so ShowInlineDesigner does nothing until the designer is
        /// closed.
        /// </summary>
        internal void HideInlineDesigner()
        {
            if (currentDesigner != null)
                currentDesigner.Hide();
        }
    }
}
