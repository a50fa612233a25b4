using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Browser;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.SL;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.LocalServices;
using Welnotec.Core;
using Welnotec.Host.NavigationData;

namespace Welnotec.Host.LocalServices
{
    /// <summary>
    /// The portal's navigation service (LocalServicesHelper.NavigationService): folder moves go
    /// through NavigateToFolder, browser moves through the HTML page.
    /// </summary>
    internal sealed class NavigationService : INavigationService
    {
        public static readonly NavigationService Instance = new NavigationService();

        private NavigationService()
        {
        }

        public string CurrentFolderId
        {
            get { return NavigateToFolder.CurrentFolderId; }
        }

        public string CurrentPageName
        {
            get { return NavigateToFolder.CurrentPageName; }
        }

        /// <summary>
        /// The folders the client shows now (the current one and those loaded in the folder
        /// trees); the server reports changes to these.
        /// </summary>
        public string[] GetVisibleFolders()
        {
            List<string> ids = NavigationItemStorage.GetLoadedFolderIds().ToList();
            if (!string.IsNullOrEmpty(CurrentFolderId) && !ids.Contains(CurrentFolderId))
                ids.Insert(0, CurrentFolderId);
            return ids.ToArray();
        }

        public void OpenFolder(string folderId, params DataPair[] pageParameters)
        {
            NavigateToFolder.OpenFolder(folderId, pageParameters);
        }

        public void OpenFolder(string folderId, string pageName, params DataPair[] pageParameters)
        {
            NavigateToFolder.OpenFolder(folderId, pageName, pageParameters);
        }

        public void OpenFolder(string folderId, bool showBrowser, params DataPair[] pageParameters)
        {
            NavigateToFolder.OpenFolder(folderId, showBrowser, pageParameters);
        }

        public void OpenFolderInWindow(string folderId, bool showAlternateViews, params DataPair[] pageParameters)
        {
            NavigateToFolder.OpenFolderInWindow(folderId, showAlternateViews, pageParameters);
        }

        public void OpenFolderInWindow(string folderId, string pageName, bool showAlternateViews, params DataPair[] pageParameters)
        {
            NavigateToFolder.OpenFolderInWindow(folderId, pageName, showAlternateViews, pageParameters);
        }

        public void Open(string path)
        {
            NavigateToFolder.Navigate(path);
        }

        public void Logout()
        {
            SilverApplication.Current.Logout();
        }

        public void ShowErrorPage(string error)
        {
            SilverDispatcher.Send(() => SilverErrorPopup.ShowExeption(error, new InvalidOperationException(error)));
        }

        public void ShowPageInLayer(SilverLayer layer, string folderId, string pageName, params DataPair[] pageParameters)
        {
            App app = SilverApplication.Current as App;
            if (app != null && app.FrontendController != null)
                app.FrontendController.ShowPageInLayer(layer, folderId, pageName, pageParameters);
        }

        /// <summary>
        /// Leaves the portal for the given address. With reload set, a relative address is taken
        /// from the current page, so an empty one reloads the portal itself.
        /// </summary>
        public void NavigateToUri(Uri uri, bool reload)
        {
            Uri target = uri;
            if (!uri.IsAbsoluteUri)
            {
                Uri baseUri = reload || string.IsNullOrEmpty(SilverApplication.ApplicationBaseURL)
                    ? HtmlPage.Document.DocumentUri
                    : new Uri(SilverApplication.ApplicationBaseURL.TrimEnd('/') + "/", UriKind.Absolute);
                target = new Uri(baseUri, uri);
            }
            SilverDispatcher.Send(() => HtmlPage.Window.Navigate(target));
        }

        /// <summary>
        /// Starts the portal again for the current user context (after a lost connection).
        /// </summary>
        public void RestartPortal()
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread(RestartPortal);
                return;
            }
            RestartManager.Restart(SilverServices.Context);
        }
    }
}
