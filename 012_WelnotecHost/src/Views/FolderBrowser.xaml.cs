/*
 * Wraps the folderViewer grid and keeps it in step with folder-bus messages for the folder it
 * shows. FolderId reads and writes the viewer's folder, so the owner sets it to choose a folder
 * and sets null to detach. A changed entity refreshes that one row, a changed entity list
 * refreshes the listed ids, and a folder change reloads the whole view. The owner calls
 * InitializeAsync after setting a new folder and Refresh for the same folder, while
 * LoadEntitiesAsync shows a given entity list with no folder.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.Data.ORMapper;
using Welnotec.Core;
using DecisionsFramework.ServiceLayer.Services.Folder;
using NorbeTix.UI;
using NorbeTix.UI.LocalServices;
using DecisionsFramework.SL;
using DecisionsFramework.SL.Services.Folder;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.Utilities.Messaging;
using NorbeTix.UI.Workers;
using DecisionsFramework.ServiceLayer.Services.Portal;
using Welnotec.Controls.General.Browser;

namespace Welnotec.Host.Views
{
    public partial class FolderBrowser : UserControl
    {
        string[] listenerIds = null;

        /// <summary>
        /// Serializes Refresh calls, which may arrive from bus threads and from the owner at once.
        /// </summary>
        private object lockBrowser = new object();
        /// <summary>
        /// Holds the setting only while folderViewer is null; otherwise the viewer keeps it.
        /// </summary>
        private bool allowToggleHidden;

        #region constructor and properties

        public FolderBrowser()
        {
            InitializeComponent();
            SubscribeToNotificationBusEvents();
        }

        public void SubscribeToNotificationBusEvents()
        {
            // The handlers run on a background thread: the grid view's Refresh loads the rows
            // from the server there and hands them to the UI thread itself.
            listenerIds = new string[]
            {
                NotificationsHelper.Instance.SubscribeToNotificationBus<EntityChangedMessage>( 
                    KnownNotificationBuses.FolderNotificationBus, OnEntityChanged , MessageThreadOption.BackgroundThread ),
                NotificationsHelper.Instance.SubscribeToNotificationBus<FolderEntitiesChangedMessage>(
                    KnownNotificationBuses.FolderNotificationBus, OnFolderEntitiesChanged, MessageThreadOption.BackgroundThread),
                NotificationsHelper.Instance.SubscribeToNotificationBus<FolderChangedMessage>(
                    KnownNotificationBuses.FolderNotificationBus, OnFolderChanged, MessageThreadOption.BackgroundThread)
            };
        }

        public void UnsubscribeFromNotifications()
        {
            NotificationsHelper.Instance.UnsubscribeFromNotificationBus(listenerIds);
            listenerIds = new string[] { };
        }

        /// <summary>
        /// E.g. a change to an entity in another folder is ignored.
        /// </summary>
        private void OnEntityChanged(EntityChangedMessage message)
        {
            if (message.FolderId == this.FolderId)
            {
                this.folderViewer.Refresh(new string[] { message.EntityId });
            }
        }

        /// <summary>
        /// With no folder set, any message's entity ids are refreshed; with a folder set, only that
        /// folder's messages are.
        /// </summary>
        private void OnFolderEntitiesChanged(FolderEntitiesChangedMessage message)
        {
            if (this.folderViewer.FolderId == null)
            {
                this.folderViewer.Refresh(message.EntityIds);
            }
            else if (message.FolderId == this.FolderId)
            {
                this.folderViewer.Refresh(message.EntityIds);
            }
        }

        private void OnFolderChanged(FolderChangedMessage message)
        {
            if (message.FolderId == FolderId)
            {
                Refresh();
            }
        }

        public string FolderId
        {
            get { return folderViewer.FolderId; }
            set { folderViewer.FolderId = value; }
        }

        public bool ShowHidden
        {
            get;
            set;
        }

        /// <summary>
        /// Reads false when there is no viewer.
        /// </summary>
        public bool AllowToggleHidden
        {
            get
            {
                if (this.folderViewer == null)
                    return false;
                return this.folderViewer.AllowToggleHidden;
            }
            set
            {
                if (this.folderViewer == null)
                    this.allowToggleHidden = value;
                else
                    this.folderViewer.AllowToggleHidden = value;
            }
        }

        #endregion

        public void InitializeAsync(IBackgroundWorker worker)
        {
            folderViewer.InitializeAsync(worker);
        }

        public void InitializeAsync()
        {
            folderViewer.InitializeAsync(null);
        }

        public void Refresh()
        {
            lock(lockBrowser)
            folderViewer.Refresh();
        }

        /// <summary>
        /// Detaches from any folder first, pushes ShowHidden to the viewer on the UI thread, then
        /// loads the given entities.
        /// </summary>
        public void LoadEntitiesAsync(EntityHeaderData[] entities)
        {
            FolderId = null;
            SilverDispatcher.Send(() => this.folderViewer.ShowHidden = this.ShowHidden);
            this.folderViewer.Load(entities);
        }

        /// <summary>
        /// Detaches from the folder and empties the viewer; this is used when the content view
        /// shows its empty placeholder.
        /// </summary>
        public void Clear()
        {
            this.FolderId = null;
            this.folderViewer.ClearBrowser();
        }
    }
}
