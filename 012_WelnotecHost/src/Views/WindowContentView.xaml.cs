/*
 * Shows one folder's content in a child window through a FolderTabbedView and keeps it in step
 * with navigation. The constructor only copies the folder id, page name, alternate-views flag and
 * parameters onto the tabbed view. Initialize must be called next: it loads cached folder view
 * data, subscribes to navigation, folder, entity and entity-list notifications, and builds the UI
 * on the UI thread, blocking a background caller until that is done. Notification handlers run on
 * background threads and send tab rebuilds or browser refreshes to the UI dispatcher. Dispose
 * removes the tabs and unsubscribes.
 */
using System;
using System.Threading;

using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.LocalServices;

using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.Utilities.Messaging;

namespace Welnotec.Host.Views
{
    public partial class WindowContentView : SilverChildWindow, 
        IPersistPopupSize , IDisposable
    {
        #region variables ============

        /// <summary>
        /// Ids returned by the four subscriptions, passed back when unsubscribing in Dispose.
        /// </summary>
        private string[] listenerIds;
        /// <summary>
        /// Loaded in Initialize, and may be null, in which case the window title becomes "N/A".
        /// </summary>
        private FolderViewData folderViewData;
        private Welnotec.Controls.General.Browser.FolderTabbedView folderTabbedView;
        
        #endregion // variables

        #region constructors =========

        /// <summary>
        /// Copies the target folder, page, alternate-views flag and parameters out of a navigation
        /// message.
        /// </summary>
        public WindowContentView(NavigationCompletedMessage message)
            : this(message.FolderId, message.PageName, message.ShowAlternateViews, message.PageParameters) { }

        public WindowContentView(string folderId, string pageName, bool showAlternateViews,
            params DecisionsFramework.ServiceLayer.Services.ContextData.DataPair[] pageParameters)
        {   
            folderTabbedView = new Welnotec.Controls.General.Browser.FolderTabbedView();
            folderTabbedView.FolderId = folderId;
            folderTabbedView.PageName = pageName;
            folderTabbedView.ShowAlternateViews = showAlternateViews;
            folderTabbedView.PageParameters = pageParameters;
        }

        #endregion // constructors

        #region public methods =======

        /// <summary>
        /// Fixed id, the same for every instance of this window.
        /// </summary>
        public string WindowId { get { return "WindowedFolderContent"; } }

        /// <summary>
        /// The worker may be null. The folder data is fetched and subscriptions are made on the
        /// calling thread before any UI exists.
        /// </summary>
        public void Initialize(NorbeTix.UI.Workers.IBackgroundWorker worker)
        {
            // load and initialize service items
            if (worker != null) worker.ShowMessage("Initializing folder content...");
            folderViewData = LocalServices.CachingService.Instance.GetFolderViewData(folderTabbedView.FolderId);
            folderTabbedView.FolderViewData = folderViewData;
            SubscribeToNotifications();
            
            // intialize UI
            if (!DecisionsFramework.SL.SilverDispatcher.IsOnUIThread)
            {
                // Off the UI thread, InitializeUI sends itself to the dispatcher, and WaitOne
                // holds this call until it signals, so Initialize returns only once the UI is
                // built.
                using (ManualResetEvent m = new ManualResetEvent(false))
                {
                    InitializeUI(m);
                    m.WaitOne();
                }
            }
            else InitializeUI(null);
        }

        #endregion // public methods

        #region private methods =======

        /// <summary>
        /// mre is null when the method is called directly on the UI thread.
        /// </summary>
        private void InitializeUI(ManualResetEvent mre)
        {
            if (!DecisionsFramework.SL.SilverDispatcher.IsOnUIThread)
            {
                // Re-enters this method on the UI thread with the same event, then returns without
                // touching any controls here.
                DecisionsFramework.SL.SilverDispatcher.Send(InitializeUI, mre);
                return;
            }
            // Must run before pages is used, since pages is an element created by the XAML.
            InitializeComponent();
            
            // set default settings
            WindowTitle = folderViewData != null ? folderViewData.FolderName : "N/A";
            DefaultWindowSize = new System.Windows.Size(800, 600);

            // prepare the tabbed view and initialize tabs
            folderTabbedView.BrowseTabName = "Browse";
            folderTabbedView.TabsHost = pages;
            folderTabbedView.CacheBrowserData = false;
            InitializeTabs();

            // let the intializer know that we are done
            if (mre != null) mre.Set();
        }

        /// <summary>
        /// Clears the existing tabs before adding them again.
        /// </summary>
        private void InitializeTabs()
        {
            folderTabbedView.RemoveTabs();

            folderTabbedView.AddTabs();
        }
        
        #region notifications ===================================================

        /// <summary>
        /// All four handlers run on background threads, so each one sends its UI work through the
        /// dispatcher.
        /// </summary>
        private void SubscribeToNotifications()
        {
            listenerIds = new string[]
            {
                NotificationsHelper.Instance.SubscribeToNotificationBus<NavigationCompletedMessage>(KnownNotificationBuses.NavigationNotificationBus, OnNavigationCompleted, MessageThreadOption.BackgroundThread), 
                NotificationsHelper.Instance.SubscribeToNotificationBus<FolderChangedMessage>(KnownNotificationBuses.FolderNotificationBus, OnFolderChanged, MessageThreadOption.BackgroundThread), 
                NotificationsHelper.Instance.SubscribeToNotificationBus<EntityChangedMessage>(KnownNotificationBuses.FolderNotificationBus, OnEntityChanged, MessageThreadOption.BackgroundThread), 
                NotificationsHelper.Instance.SubscribeToNotificationBus<FolderEntitiesChangedMessage>(KnownNotificationBuses.FolderNotificationBus, OnEntitiesChanged, MessageThreadOption.BackgroundThread)
            };
        }

        private void UnsubscribeToNotifications() { NotificationsHelper.Instance.UnsubscribeFromNotificationBus(listenerIds); }
        
        /// <summary>
        /// Every completed navigation retargets this window, whatever the folder. It updates the
        /// target, reloads the cached data on this background thread, then rebuilds the tabs on the
        /// UI thread. ShowAlternateViews is not changed here.
        /// </summary>
        private void OnNavigationCompleted(NavigationCompletedMessage message)
        {
            folderTabbedView.FolderId = message.FolderId;
            folderTabbedView.PageName = message.PageName;
            folderTabbedView.PageParameters = message.PageParameters;
            
            folderTabbedView.FolderViewData = LocalServices.CachingService.Instance.GetFolderViewData(folderTabbedView.FolderId);

            DecisionsFramework.SL.SilverDispatcher.Send(InitializeTabs);
        }

        /// <summary>
        /// Refreshes only the browser tab, and only for the folder currently shown.
        /// </summary>
        private void OnFolderChanged(FolderChangedMessage message)
        { 
            // check whether the caller and folder ids are the same
            if (folderTabbedView.FolderId != message.FolderId) return;

            DecisionsFramework.SL.SilverDispatcher.Send(folderTabbedView.RefreshBrowserTab);
        }

        private void OnEntityChanged(EntityChangedMessage message)
        {
            // check whether the msg caller and folder ids are the same
            if (message.FolderId != folderTabbedView.FolderId) return;

            DecisionsFramework.SL.SilverDispatcher.Send(folderTabbedView.RefreshBrowserTab);
        }
        
        private void OnEntitiesChanged(FolderEntitiesChangedMessage message) 
        {
            // check whether the caller and folder ids are the same
            if (message.FolderId != folderTabbedView.FolderId) return;
        
            DecisionsFramework.SL.SilverDispatcher.Send(folderTabbedView.RefreshBrowserTab);
        }
        
        #endregion // notifications
        
        #endregion //private methods

        #region IDisposable Members

        /// <summary>
        /// The finalizer passes false, so tabs are removed and notifications unsubscribed only on
        /// an explicit Dispose.
        /// </summary>
        ~WindowContentView() { Dispose(false); }
        
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        { 
            if (disposing)
            {
                folderTabbedView.RemoveTabs();
                UnsubscribeToNotifications();
            }
        }
        
        #endregion // IDisposable Members
    }
}
