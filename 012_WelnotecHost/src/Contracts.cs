using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using NorbeTix.UI;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Workers;
using System.Windows.Media;
using Welnotec.Core;
using Welnotec.Host.NavigationData;
namespace Welnotec.Host
{
    /// <summary>
    /// This is the interface that controllers for the frontend must implement.
    /// The architecture of the host application is such that several different view panels may choose to execute
    /// actions like "go to folder" that would navigate the portal to a new location.
    /// 
    /// This interface provides a contract that allows all panels to invoke navigation change in one location.
    /// </summary>
    public interface IFrontendController
    {
        /// <summary>
        /// Called before the controller is used, giving it the worker that runs its background
        /// tasks.
        /// </summary>
        void Initialize(IBackgroundWorker worker);

        /// <summary>
        /// Runs a search that was entered through the toolbar or a search panel.
        /// </summary>
        void RunSearch(Models.SearchItem search);
        /// <summary>
        /// Gets the context menu items for a specified NavigationItem.
        /// If there are any custom actions that should execute instead of the the defaults, build that into the 
        /// return context menu item list.
        /// </summary>
        /// <param name="item">The item to act upon.</param>
        /// <param name="currentItemActions">The actions defined for item.</param>
        /// <returns>ContextMenuItems</returns>
        List<ContextMenuItem> GetFrontendActionsMenu(NavigationItem item, ActionHeader[] currentItemActions);


        /// <summary>
        /// Gets the context menu items to display when in "portal" context (no item).
        /// </summary>		
        List<ContextMenuItem> GetPortalActionsMenu();

        /// <summary>
        /// Back and forward walk the navigation history; home and refresh act on the portal's
        /// current location.
        /// </summary>
        void GoBack();
        void GoForward();
        void GoHome();
        void Refresh();

        /// <summary>
        /// Requests navigation to a new path. 
        /// </summary>
        /// <param name="path">Similar to an actions path. Ex: welnotec.system/ or segue.folder.system</param>
        void GoTo(string path);

        /// <summary>
        /// Requests navigation to the appropriate user-specific or context-sensitive action menu.
        /// </summary>
        /// <param name="navigationItem">This comes from the front end, whether a right-click menu or any other action, really.</param>
        void CustomNavigateTo(NavigationItem navigationItem);

        /// <summary>
        /// These flags decide whether the store and account entries appear in the chrome.
        /// </summary>
        bool IsApplicationStoreVisible { get; }
        bool IsAccountVisible { get; }

        /// <summary>
        /// When true, the portal does not open the user's default folder at startup.
        /// </summary>
        bool IgnoreDefaultFolderAtStartup { get; set; }

        void GoToUserHomeFolder();
        void GoToSettingsFolder();

        // Utility functions

        /// <summary>
        /// Shows the system information modal.
        /// </summary>
        void ShowSystemInformation();

        // Logout

        void Logout();

        /// <summary>
        /// Locks the portal without ending the session, unlike Logout.
        /// </summary>
        void LockPortal();

        // current folder id

        string CurrentFolderId { get; }

        /// <summary>
        /// Returns a Rect of the usable main are of the site, used for determining where to position
        /// dialogs and other windows.
        /// </summary>
        /// <returns></returns>
        Rect GetContentViewRect();
        
        /// <summary>
        /// Updates the frontend to remind the user where they are, and provide context (Folder) navigation information
        /// </summary>
        /// <param name="designerInformation"></param>
        void UpdateDesignerNavigationState(DesignerInformation designerInformation);

        /// <summary>
        /// Clears out all the breadcrumbs in the designer, updates the user where they are.
        /// </summary>
        void ResetDesignerNavigationState();

        /// <summary>
        /// Runs the given actions on a single entity within a folder.
        /// </summary>
        void HandleActions(BaseActionType[] actions, string entityClassName, string entityId, string folderId);

        /// <summary>
        /// Shows a page from a folder inside the given layer, passing it the page parameters as
        /// name-value pairs.
        /// </summary>
        void ShowPageInLayer(SilverLayer layer, string folderId, string pageName, params DataPair[] pageParameters);

        /// <summary>
        /// Raised once the front-end views have loaded, so that handlers can then reach them.
        /// </summary>
        event EventHandler<EventArgs> FrontendViewsLoaded;

        /// <summary>
        /// Setting this should raise ToolbarModeChanged so that the toolbar redraws.
        /// </summary>
        ToolbarMode ToolbarMode { get; set; }
        event EventHandler<EventArgs> ToolbarModeChanged;


        // Logo ///////////////////////////////

        event EventHandler<EventArgs> LogoChanged;

        /// <summary>
        /// Read the new image from here when LogoChanged is raised.
        /// </summary>
        ImageSource LogoSource { get; }

        /// <summary>
        /// Sets the logo from a key predefined. 
        /// </summary>
        string DefaultLogoKey { get; set; }
        
        /// <summary>
        /// Indicate if custom inline-css are set.
        /// </summary>
        bool HasChromeSetting { get; }

        /// <summary>
        /// A custom style sheet chrome setting.
        /// </summary>
        ChromeSetting ChromeSetting { get; }
        
        /// <summary>
        /// If any custom css-like rules are present set handler, update chrome elements with custom chrome setting 
        /// data. 
        /// </summary>
        event EventHandler<ChromeSettingEventArgs> ChromeSettingChanged;

        
        /// <summary>
        /// Actions offered everywhere in the portal, not tied to any one item.
        /// </summary>
        ActionHeader[] GlobalActions { get; }

        /// <summary>
        /// If the current portal context is native desktop implementation, indicate whether to use/show breadcrumbs.
        /// </summary>
        bool ActiveBreadcrumbs { get; }

    }
    
    /// <summary>
    /// Enumeration of possible toolbar modes.
    /// </summary>
    public enum ToolbarMode
    {
        /// <summary>
        /// Navigation mode. Used for content-driven portals. The toolbar displays a logo and custom buttons
        /// that navigate to pre-determined locations.
        /// </summary>
        Navigation,
        /// <summary>
        /// Search mode. Used for content-free portals, it displays a search icon on top of a text box that
        /// allows the user to specify a search.
        /// </summary>
        Search
    }
    
    
}
