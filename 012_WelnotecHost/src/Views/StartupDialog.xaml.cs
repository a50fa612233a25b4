/*
 * Shows a pop-up folder page inside a child window and closes the window once the user has no
 * startup assignments left. The constructor stores the page, hooks Loaded and Unloaded, and
 * subscribes to the refresh bus. On load it registers the client event and calls ShowPage.
 * ShowPage moves itself to a worker thread, loads the folder data and page definition there, and
 * marshals every control access back to the UI thread. The refresh event reaches OnRefreshPage on
 * the UI thread, which moves to a worker to query assignments before deciding whether to close.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.Diagnostics;
using System.Linq;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Workers;
using static NorbeTix.UI.SilverServices;
using DecisionsFramework;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Services.Assignments;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Services.Portal;
using DecisionsFramework.SL;
using Welnotec.Host.LocalServices;
using Welnotec.Host.NavigationData;
using NorbeTix.UI.Core;
using DecisionsFramework.Utilities.Messaging;
using DecisionsFramework.Utilities;
using NorbeTix.UI.Controls.Workers;

namespace Welnotec.Host.Views
{
	public partial class StartupDialog : SilverChildWindow
	{
        /// <summary>
        /// The bus name must match both the ClientEventsHandler registration in
        /// StartUpDialog_Loaded and the listener in AddEventListener; otherwise refresh events
        /// never reach OnRefreshPage.
        /// </summary>
        internal const string REFRESH_STARTUP_DIALOG_NOTIFICATION_BUS = "RefreshStartupDialogNotificationBus";
        internal const string REFRESH_STARTUP_DIALOG_EVENT_ID = "RefreshStartupDialogEventID";

        DecisionsFramework.ServiceLayer.Services.Portal.PopUpFolderPage popupFolderPage;

        public StartupDialog(DecisionsFramework.ServiceLayer.Services.Portal.PopUpFolderPage page)
		{
			popupFolderPage = page;
			InitializeComponent();
            this.Loaded += StartUpDialog_Loaded;
            this.Unloaded += StartUpDialog_Unloaded;
            // The subscription is made in the constructor, so it exists before Loaded fires.
            AddEventListener();
		}

        private void StartUpDialog_Loaded(object sender, RoutedEventArgs e)
        {
            ClientEventsHandler.Register(REFRESH_STARTUP_DIALOG_EVENT_ID, REFRESH_STARTUP_DIALOG_NOTIFICATION_BUS);
            ShowPage(this.popupFolderPage.FolderID, this.popupFolderPage.PageName);
        }

        void ShowPage(string folderId, string pageName)
        {
            // The service calls below block, so a call made on the UI thread restarts ShowPage on
            // a safe worker thread and returns.
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartSafeThread<string, string>(this.ShowPage, folderId, pageName);
                return;
            }

            DataPair[] pageParameters = CachingService.Instance.GetFolderViewData(folderId).FolderData ?? new DataPair[0];

            // contentWidth keeps double.MaxValue when cntPage has not been laid out yet
            // (ActualWidth 0), so GetPortalPage receives no real width limit in that case.
            double contentWidth = double.MaxValue;
            // The worker waits on the event until the UI thread has read the width; without the
            // wait, GetPortalPage could run before contentWidth is assigned.
            using (ManualResetEvent mre = new ManualResetEvent(false))
            {
                SilverDispatcher.Send(() =>
                {
                    if (cntPage.ActualWidth > 0)
                        contentWidth = cntPage.ActualWidth;
                    mre.Set();
                });
                mre.WaitOne();
            }

            var pageData = NavigationItemStorage.GetPortalPage(folderId, pageName, contentWidth);

            if (pageData == null)
            {
                return;
            }

            // The cache flag is read on the worker thread, before the UI dispatch, so no service
            // call runs on the UI thread.
            bool isCached = CachingService.Instance.IsFolderDataCached(pageData.ConfigurationStorageID);

            SilverDispatcher.Send(() =>
            {
                try
                {

                    // If the folder data holds a pair named "EmailAddress", the title becomes its
                    // output value, a space and the page name, for example "value Home"; otherwise
                    // it is just the page name.
                    var parameter = pageParameters.FirstOrDefault(p => string.Equals(p.Name, "EmailAddress"));

                    WindowTitle = parameter != null ? parameter.OutputValue + " " + pageName : pageName;

                    PagePresenterFactory.PresentPage(cntPage, folderId, pageData, isCached, false, null, pageParameters);
                }
                catch (Exception e)
                {
                    // A presentation failure is only written to debug output, and the dialog stays
                    // open with whatever content it had.
                    Debug.WriteLine(e);
                }
            });
        }

        private void AddEventListener()
        {
            // Existing listeners for this instance are removed first, so calling this more than
            // once does not double-subscribe.
            NotificationBusUtils.RemoveListeners(this);
            NotificationBusUtils.AddListener<RefreshStartupDialogEvent>(this, REFRESH_STARTUP_DIALOG_NOTIFICATION_BUS, OnRefreshPage, MessageThreadOption.RunOnUIThread);
        }

        private void OnRefreshPage(RefreshStartupDialogEvent refreshStartup)
        {
            // The listener is delivered on the UI thread, so the handler moves itself to a worker
            // thread before the blocking assignment query.
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartSafeThread(() => this.OnRefreshPage(refreshStartup));
                return;
            }

            if (refreshStartup == null)
                return;

            var startupAssignments = SilverServices.AssignmentService.GetMyStartupAssignments(SilverServices.Context);

            // The dialog closes only when the query returns no startup assignments; otherwise it
            // stays open unchanged.
            if (ArrayUtilities.IsEmpty(startupAssignments))
            {
                SilverDispatcher.SafeSend(Close);
            }
        }

        void StartUpDialog_Unloaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // This pairs with the Register call in StartUpDialog_Loaded, so the event id is
            // released each time the dialog unloads.
            ClientEventsHandler.UnRegister(REFRESH_STARTUP_DIALOG_EVENT_ID);
        }

        private void btClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
	}
}
