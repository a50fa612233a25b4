/*
 * Tracks the current folder and page and turns open-folder requests into
 * NavigationCompletedMessage notifications. Each OpenFolder variant builds a message and passes it
 * to HandleNavigateMessage. That method moves off the UI thread, lets BeforeNavigating subscribers
 * cancel a change and adjusts the message from the folder's cached view data and the ShowInWindow
 * flag. It then sends the message on the navigation bus. Window navigation leaves CurrentFolderId
 * and CurrentPageName unchanged and skips AfterNavigating; in-place navigation updates both and
 * raises AfterNavigating after the message is sent.
 */
using System;
using System.Linq;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.Utilities;
using DecisionsFramework.Utilities.Messaging;
using DecisionsFramework.SL;
using NorbeTix.UI;
using DecisionsFramework.ServiceLayer.Services.Folder;
using NorbeTix.UI.LocalServices;

using Welnotec.Host.NavigationData;

namespace Welnotec.Host.LocalServices
{
    internal static class NavigateToFolder
    {
        /// <summary>
        /// Updated only in GetNavigateArgs, and only for navigation that does not open a window.
        /// </summary>
        public static string CurrentFolderId { get; private set; }
        public static string CurrentPageName { get; private set; }

        public static event EventHandler<NavigateToFolderEventArgs> BeforeNavigating;
        public static event EventHandler<NavigateToFolderEventArgs> AfterNavigating;

        /// <summary>
        /// When set, every navigation not already bound for a window is turned into a window with
        /// alternate views on.
        /// </summary>
        public static bool ShowInWindow { get; set; }

        public static void OpenFolder (string folderId, params DataPair[] pageParameters)
        {
            OpenFolder(folderId, null, pageParameters);
        }
        public static void OpenFolder (string folderId, string pageName, params DataPair[] pageParameters)
        {
            var message = new NavigationCompletedMessage { FolderId = folderId, PageName = pageName, PageParameters = pageParameters };
            HandleNavigateMessage(message);
        }
        public static void OpenFolder (string folderId, bool showBrowser, params DataPair[] pageParameters)
        {
            var message = new NavigationCompletedMessage { FolderId = folderId, ShowBrowser = showBrowser, PageParameters = pageParameters };
            HandleNavigateMessage(message);
        }
        public static void OpenFolderInWindow (string folderId, bool showAlternateViews, params DataPair[] pageParameters)
        {
            OpenFolderInWindow(folderId, null, showAlternateViews, pageParameters);
        }
        public static void OpenFolderInWindow (string folderId, string pageName, bool showAlternateViews, params DataPair[] pageParameters)
        {
            var message = new NavigationCompletedMessage { FolderId = folderId, PageName = pageName, ShowAlternateViews = showAlternateViews, ShowInWindow = true, PageParameters = pageParameters };
            HandleNavigateMessage(message);
        }
        /// <summary>
        /// On the UI thread the call restarts itself on a worker thread, so the folder lookup never
        /// runs on the UI thread.
        /// </summary>
        public static void Navigate (string path)
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread(Navigate, path);
            }
            else
            {
                // Backslashes and slashes both split segments and empty ones are dropped, so
                // "\a//b\" becomes "a/b".
                var segments = path.Split(new string[] { @"\", "/" }, StringSplitOptions.RemoveEmptyEntries);
                string combinedPath = string.Join("/", segments);
                var folder = SilverServices.FolderService.GetFolderByPath(SilverServices.Context, combinedPath);

                OpenFolder(folder.FolderID);
            }
        }

        /// <summary>
        /// Returns false on the UI thread without checking. Otherwise it returns true only if
        /// cached view data for the folder can be fetched, and any exception counts as false.
        /// </summary>
        internal static bool CanNavigateTo (string folderId, string pageName)
        {
            if (SilverDispatcher.IsOnUIThread)
                return false;

            bool result = false;
            try
            {
                var data = CachingService.Instance.GetFolderViewData(folderId, false);
                if (data != null)
                    result = true;
            }
            catch
            {
                result = false;
            }

            return result;
        }

        public static readonly string FrontendNotificationBus = "FrontendNotificationBus";

        /// <summary>
        /// Handlers are asked only when folder or page differs from the current ones and the
        /// message is not for a window. An unchanged target, or any window request, is allowed
        /// without asking. string.Compare treats two nulls as equal, so a null page name matches a
        /// null current page.
        /// </summary>
        private static bool ContinueHandlingMessage (NavigationCompletedMessage message)
        {
            bool allowNavigate = true;
            if (string.Compare(message.FolderId, CurrentFolderId) != 0 ||
                string.Compare(message.PageName, CurrentPageName) != 0)
            {
                if (!message.ShowInWindow)
                {
                    NavigateToFolderEventArgs args = PrepareNavigationTo(message.FolderId, message.PageName, message.PageParameters);
                    allowNavigate = !args.Cancel;
                }
            }

            return allowNavigate;
        }
        /// <summary>
        /// Handles navigate message.
        /// </summary>
        static void HandleNavigateMessage (NavigationCompletedMessage message)
        {
            // Re-entered on a worker thread, so the cache lookup and the event handlers below do
            // not run on the UI thread.
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartSafeThread(HandleNavigateMessage, message);
                return;
            }

            if (!ContinueHandlingMessage(message))
            {
                // The cancel notice carries the current folder and page, which stay unchanged.
                NotificationsHelper.Instance.SendNotification(KnownNotificationBuses.NavigationNotificationBus,
                    new NavigationCanceledMessage { FolderId = CurrentFolderId, PageName = CurrentPageName });
                return;
            }

            var newfolder = CachingService.Instance.GetFolderViewData(message.FolderId, false);

            if (newfolder != null)
            {
                // Folder Chevron hierarchy to allow user to navigate back to parent when in new window
                NavigationItemStorage.EnsureNavigationHierarchy(message.FolderId, newfolder);

                // Folder settings override the request: the folder's own alternate-view flag and
                // default page are used, replacing any page name that was given.
                if (newfolder.AlwaysOpenInNewWindow)
                {
                    message.ShowInWindow = true;
                    message.ShowAlternateViews = newfolder.ShowAlternateViews;
                    message.PageName = newfolder.DefaultPageName;
                }
            }

            // Applies only when the message is not yet for a window, and then always turns
            // alternate views on.
            if (!message.ShowInWindow && ShowInWindow)
            {
                message.ShowInWindow = true;
                message.ShowAlternateViews = true;
            }

            // Runs before the notification is sent. It captures the old ids and, for in-place
            // navigation, sets the current folder and page, so bus listeners reading them already
            // see the new values.
            var args = GetNavigateArgs(message);

            NotificationsHelper.Instance.SendNotification(KnownNotificationBuses.NavigationNotificationBus, message);

            // Skipped for windows, whose navigation did not change the current folder.
            if (AfterNavigating != null && !message.ShowInWindow)
            {
                AfterNavigating(null, args);
            }
        }

        /// <summary>
        /// Args carry the old and new targets, and a BeforeNavigating handler sets Cancel to stop
        /// the navigation. With no subscribers, Cancel stays false.
        /// </summary>
        private static NavigateToFolderEventArgs PrepareNavigationTo (string folderId, string pageName, params DataPair[] pageParameters)
        {
            var args = new NavigateToFolderEventArgs()
            {
                OldFolderId = CurrentFolderId,
                OldPageName = CurrentPageName,
                NewFolderId = folderId,
                NewPageName = pageName,
                isParam = !ArrayUtilities.IsEmpty(pageParameters)
            };

            if (BeforeNavigating != null)
            {
                BeforeNavigating(null, args);
            }

            return args;
        }

        private static NavigateToFolderEventArgs GetNavigateArgs (NavigationCompletedMessage message)
        {
            // isParam is true only for a non-null, non-empty parameter array.
            var args = new NavigateToFolderEventArgs()
            {
                NewFolderId = message.FolderId,
                NewPageName = message.PageName,
                OldFolderId = CurrentFolderId,
                OldPageName = CurrentPageName,
                isParam = message.PageParameters != null && message.PageParameters.Length != 0
            };
            if (!message.ShowInWindow)
            {
                CurrentFolderId = message.FolderId;
                CurrentPageName = message.PageName;
            }

            return args;
        }
    }

    /// <summary>
    /// Carries the old and new folder and page of one navigation; Cancel is read back only after
    /// BeforeNavigating has run.
    /// </summary>
    public class NavigateToFolderEventArgs : EventArgs
    {
        public string NewFolderId { get; set; }
        public string OldFolderId { get; set; }
        public string NewPageName { get; set; }
        public string OldPageName { get; set; }
        public bool isParam { get; set; }
        public bool Cancel { get; set; }
    }
}
