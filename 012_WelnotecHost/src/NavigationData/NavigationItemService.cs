/*
 * Thin static gateway from the navigation tree to the remote folder and action services, each call
 * passing the shared SilverServices.Context. Most lookups that take an id return null at once for
 * a null or empty id and log the id at debug level before calling out. Child listings come from
 * two sources: GetRootChildren asks the folder service directly, while GetChildren reads through
 * the local CachingService. GetFolderById additionally filters by the account service's view
 * permission.
 */
using Welnotec.Host.LocalServices;
using NorbeTix.UI.LocalServices;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.DataStores;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Services.Folder.Designer;
using DecisionsFramework.ServiceLayer.Services.Folder.NavigationData;
using System.Collections.Generic;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.Design.Properties;
using Welnotec.Host.NavigationData;
using NorbeTix.UI;

namespace Welnotec.Host.NavigationData
{
    /// <summary>
    /// Provides access to the folder service.
    /// </summary>
    public static class NavigationItemService
    {
        /// <summary>
        /// One shared log for all calls in this class.
        /// </summary>
        static DecisionsFramework.Log logger = NorbeTix.UI.Logging.SilverLog.CreateLog("NavigationItemService");

        internal static IEnumerable<FolderForTree> GetFavorites()
        {
            return SilverServices.FolderService.GetMyFavoritesForTree(SilverServices.Context);
        }

        internal static IEnumerable<FolderForTree> GetRecent()
        {
            return SilverServices.FolderService.GetMyRecentFoldersForTree(SilverServices.Context);
        }



        /// <summary>
        /// An empty or null id means the tree root, so the current user's root folders are returned
        /// instead of sub-folders.
        /// </summary>
        internal static IEnumerable<FolderForTree> GetRootChildren(string folderId)
        {
            logger.LogDebug(null, "Loading folder {0} children.", folderId);
            if (!string.IsNullOrEmpty(folderId))
                return SilverServices.FolderService.GetSubFoldersForTree(SilverServices.Context, folderId);
            else
                return SilverServices.FolderService.GetMyRootFoldersForTree(SilverServices.Context);
        }
        internal static IEnumerable<SubFolderViewData> GetChildren(string folderId)
        {
            logger.LogDebug(null, "Loading folder {0} children.", folderId);
            // Goes through the local cache rather than the folder service; a null result becomes
            // an empty array, so callers never get null here.
            var result = CachingService.Instance.GetFolderViewData(folderId);
            return result == null ? new SubFolderViewData[0] : result.SubFolders;
        }
        internal static FolderForTree GetFolderById(string folderId)
        {
            if (string.IsNullOrEmpty(folderId)) return null;

            logger.LogDebug(null, "Loading folder {0} by id.", folderId);
            FolderForTree folder = SilverServices.CommonActionService.GetFolderForTreeByID(SilverServices.Context, folderId);
            // A folder the account service says the user cannot view is turned into null, so
            // callers see it as not found.
            if (!LocalServicesHelper.AccountService.CanViewFolder(folder.FolderID))
                folder = null;
            return folder;
        }
        private static Folder GetFolderByPath(string folderPath)
        {
            // The service returns the folder only when the context has access to it.
            return SilverServices.FolderService.GetFolderByPathIfHaveAccess(SilverServices.Context, folderPath);
        }
        internal static FolderViewData GetFolderViewData(string folderId)
        {
            if (string.IsNullOrEmpty(folderId)) return null;

            logger.LogDebug(null, "Loading FolderViewData for folder id {0}.", folderId);
            return SilverServices.FolderService.GetFolderViewData(SilverServices.Context, folderId, new EntityActionType[1]);
        }
        internal static IEnumerable<BaseActionType> GetNavigationPageActions(string pageId)
        {
            if (string.IsNullOrEmpty(pageId)) return null;

            logger.LogDebug(null, "Loading actions for page {0}.", pageId);
            // Pages are queried through the any-entity call with the PageData type name as the
            // entity kind.
            return SilverServices.FolderService.GetActionsForAnyEntity(SilverServices.Context, new EntityActionType[1], typeof(PageData).FullName, pageId);
        }
        internal static IEnumerable<ActionHeader> GetNavigationPageActionHeaders(string pageId)
        {
            if (string.IsNullOrEmpty(pageId)) return null;

            logger.LogDebug(null, "Loading actions for page {0}.", pageId);
            return SilverServices.CommonActionService.GetActionHeadersForAnyEntity(SilverServices.Context, new EntityActionType[1], typeof(PageData).FullName, pageId);
        }
        internal static BaseActionType[] GetGlobalActions()
        {
            return SilverServices.FolderService.GetGlobalActions(SilverServices.Context, new EntityActionType[1]);
        }
        /// <summary>
        /// Asks the service for the current user's default folder id.
        /// </summary>
        internal static string GetDefaultFolderId()
        {
            return SilverServices.FolderService.GetMyDefaultFolderID(SilverServices.Context);
        }
        /// <summary>
        /// Resolves the folder id of the given system folder for the current context.
        /// </summary>
        internal static string GetSystemFolderId(SystemFolder systemFolder)
        {
            return SilverServices.FolderService.GetSystemFolderID(SilverServices.Context, systemFolder);
        }
    }
}
