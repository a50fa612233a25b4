/*
 * Declares navigation between folders and pages. It exposes the current folder id and page name,
 * and opens a folder either in place or in a separate window, with an optional page name and
 * DataPair page parameters. It can also open a path, log out and show an error page.
 */
using System;
using DecisionsFramework.ServiceLayer.Services.ContextData;

namespace NorbeTix.UI.LocalServices
{
    public interface INavigationService
    {
        String CurrentFolderId { get; }
        String CurrentPageName { get; }

        string[] GetVisibleFolders();
        void OpenFolder(string folderId, params DataPair[] pageParameters);
        void OpenFolder(String folderId, String pageName, params DataPair[] pageParameters);
        void OpenFolder(String folderId, bool showBrowser, params DataPair[] pageParameters);
        void OpenFolderInWindow(string folderId, bool showAlternateViews, params DataPair[] pageParameters);
        void OpenFolderInWindow(string folderId, string pageName, bool showAlternateViews, params DataPair[] pageParameters);
        void Open(string path);
        void Logout();
        void ShowErrorPage(string error);

        /// <summary>
        /// Shows the page inside the given layer rather than in the main view.
        /// </summary>
        void ShowPageInLayer(Controls.Layers.SilverLayer layer, string folderId, string pageName, params DataPair[] pageParameters);
    }
}
