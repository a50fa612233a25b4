using System;
using System.Collections.Generic;
using System.Linq;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.Folder;
using NorbeTix.UI.LocalServices;
using Welnotec.Host.LocalServices;

namespace Welnotec.Host.NavigationData
{
    /// <summary>
    /// The portal's navigation tree: the root, recent and favorite folders, every folder item met
    /// so far (by folder id) and their children, loaded through each item's loader on first use.
    /// Service calls block, so the loading members are called off the UI thread.
    /// </summary>
    public static class NavigationItemStorage
    {
        private static readonly object syncRoot = new object();
        private static readonly Dictionary<string, NavigationItem> itemsById = new Dictionary<string, NavigationItem>();
        private static readonly Dictionary<NavigationItem, List<NavigationItem>> childrenByItem = new Dictionary<NavigationItem, List<NavigationItem>>();

        public static NavigationItem Root { get; private set; }
        public static NavigationItem Recent { get; private set; }
        public static NavigationItem Favorites { get; private set; }

        /// <summary>
        /// The user's own default folder.
        /// </summary>
        public static string HomeFolderId { get; private set; }

        /// <summary>
        /// The workflow catalog is shown above the folder tree when the portal names a catalog.
        /// </summary>
        public static bool ShowWorkflowCatalog
        {
            get
            {
                IPortalSettingsService service = LocalServicesHelper.PortalSettingsService;
                return service != null && service.PortalSettings != null && !string.IsNullOrEmpty(service.PortalSettings.RootWorkflowCatalogItems);
            }
        }

        /// <summary>
        /// Starts the tree for the signed-in user, dropping what an earlier user had loaded.
        /// </summary>
        internal static void Initialize()
        {
            string rootFolderId = NavigationItemService.GetSystemFolderId(SystemFolder.RootFolder);
            string homeFolderId = NavigationItemService.GetDefaultFolderId();
            lock (syncRoot)
            {
                itemsById.Clear();
                childrenByItem.Clear();
                HomeFolderId = homeFolderId;
                Root = new NavigationItem("Root", LoadRootChildren, rootFolderId) { IsWellKnownNode = true, HasChildren = true };
                Recent = new NavigationItem("Recent", LoadRecent, "recent") { IsWellKnownNode = true, HasChildren = true, DoNotSortChildren = true };
                Favorites = new NavigationItem("Favorites", LoadFavorites, "favorites") { IsWellKnownNode = true, HasChildren = true, DoNotSortChildren = true };
                if (!string.IsNullOrEmpty(rootFolderId))
                    itemsById[rootFolderId] = Root;
            }
        }

        #region Loaders

        private static IEnumerable<NavigationItem> LoadRootChildren(NavigationItem item)
        {
            return FromFolders(NavigationItemService.GetRootChildren(null));
        }

        /// <summary>
        /// The sub-folders of a folder item.
        /// </summary>
        public static IEnumerable<NavigationItem> LoadChildren(NavigationItem item)
        {
            return FromFolders(NavigationItemService.GetRootChildren(item.FolderId));
        }

        /// <summary>
        /// The folders the user visited last, most recent first.
        /// </summary>
        public static IEnumerable<NavigationItem> LoadRecent(NavigationItem item)
        {
            return FromFolders(NavigationItemService.GetRecent());
        }

        private static IEnumerable<NavigationItem> LoadFavorites(NavigationItem item)
        {
            return FromFolders(NavigationItemService.GetFavorites());
        }

        private static IEnumerable<NavigationItem> FromFolders(IEnumerable<FolderForTree> folders)
        {
            return (folders ?? new FolderForTree[0]).Where(f => f != null).Select(f => new NavigationItem(f)).ToList();
        }

        #endregion

        /// <summary>
        /// The item's children, loaded through its loader when not loaded yet (or reset through
        /// IsInitialized) and sorted by label unless the item keeps their order. A failed load is
        /// added to messages and gives no children.
        /// </summary>
        public static IEnumerable<NavigationItem> GetChildren(NavigationItem item, List<FolderMessage> messages)
        {
            if (item == null)
                return new NavigationItem[0];
            lock (syncRoot)
            {
                List<NavigationItem> cached;
                if (item.IsInitialized && childrenByItem.TryGetValue(item, out cached))
                    return cached.ToArray();
            }
            if (item.Loader == null)
                return new NavigationItem[0];

            List<NavigationItem> loaded;
            try
            {
                loaded = (item.Loader(item) ?? new NavigationItem[0]).ToList();
            }
            catch (Exception ex)
            {
                if (messages != null)
                    messages.Add(new FolderMessage { FolderId = item.FolderId, Message = ex.Message });
                return new NavigationItem[0];
            }
            if (!item.DoNotSortChildren)
                loaded = loaded.OrderBy(child => child.Label, StringComparer.CurrentCultureIgnoreCase).ToList();
            for (int i = 0; i < loaded.Count; i++)
                loaded[i].Index = i;

            lock (syncRoot)
            {
                foreach (NavigationItem child in loaded.Where(child => !string.IsNullOrEmpty(child.FolderId)))
                {
                    if (!itemsById.ContainsKey(child.FolderId))
                        itemsById[child.FolderId] = child;
                    if (!string.IsNullOrEmpty(item.FolderId) && item.IsEntity && !child.VirtualParents.Contains(item.FolderId) && child.ParentId != item.FolderId)
                        child.VirtualParents.Add(item.FolderId);
                }
                childrenByItem[item] = loaded;
                item.HasChildren = loaded.Count > 0;
                item.IsInitialized = true;
            }
            return loaded.ToArray();
        }

        /// <summary>
        /// The item of a folder met so far; with load set, a folder not met yet is read from the
        /// server (with its parents). Null when the folder is unknown.
        /// </summary>
        public static NavigationItem GetNavigationItemById(string folderId, bool load = false)
        {
            if (string.IsNullOrEmpty(folderId))
                return null;
            lock (syncRoot)
            {
                NavigationItem item;
                if (itemsById.TryGetValue(folderId, out item))
                    return item;
            }
            if (!load)
                return null;
            FolderViewData data = CachingService.Instance.GetFolderViewData(folderId);
            if (data == null)
                return null;
            EnsureNavigationHierarchy(folderId, data);
            lock (syncRoot)
            {
                NavigationItem item;
                itemsById.TryGetValue(folderId, out item);
                return item;
            }
        }

        /// <summary>
        /// Makes the folder and its parents known, so a folder reached directly (by address or in
        /// a window) can be walked back to its parents.
        /// </summary>
        public static void EnsureNavigationHierarchy(string folderId, FolderViewData folderViewData)
        {
            if (string.IsNullOrEmpty(folderId) || folderViewData == null)
                return;
            lock (syncRoot)
            {
                if (!itemsById.ContainsKey(folderId))
                    itemsById[folderId] = new NavigationItem(folderId, folderViewData);
                // Parents[0] is the direct parent; each parent's own parent follows it.
                ParentFolderData[] parents = folderViewData.Parents ?? new ParentFolderData[0];
                for (int i = 0; i < parents.Length; i++)
                {
                    ParentFolderData parent = parents[i];
                    if (parent != null && !string.IsNullOrEmpty(parent.FolderId) && !itemsById.ContainsKey(parent.FolderId))
                        itemsById[parent.FolderId] = new NavigationItem(parent) { ParentId = i + 1 < parents.Length && parents[i + 1] != null ? parents[i + 1].FolderId : string.Empty };
                }
            }
        }

        /// <summary>
        /// The folder's path of labels from its top known parent, e.g. "Designer Folders/Sales".
        /// </summary>
        public static string BuildNavigationItemPath(string folderId)
        {
            List<string> labels = new List<string>();
            HashSet<string> seen = new HashSet<string>();
            NavigationItem item = GetNavigationItemById(folderId);
            while (item != null && seen.Add(item.FolderId) && item != Root)
            {
                labels.Insert(0, item.Label);
                item = GetNavigationItemById(item.ParentId);
            }
            return string.Join("/", labels);
        }

        /// <summary>
        /// The ids of the folders whose children are loaded (the folders the trees show).
        /// </summary>
        internal static string[] GetLoadedFolderIds()
        {
            lock (syncRoot)
            {
                return childrenByItem.Keys.Where(item => item.IsEntity).Select(item => item.FolderId).Distinct().ToArray();
            }
        }

        public static IEnumerable<BaseActionType> GetActions(NavigationItem item)
        {
            return CachingService.Instance.GetFolderActions(item.FolderId) ?? new BaseActionType[0];
        }

        public static IEnumerable<ActionHeader> GetActionHeaders(NavigationItem item)
        {
            return CachingService.Instance.GetFolderActionHeaders(item.FolderId) ?? new ActionHeader[0];
        }

        /// <summary>
        /// Reloads the folder from the server; its children are read again on next use.
        /// </summary>
        public static void RefreshNavigationItem(NavigationItem item)
        {
            item.IsInitialized = false;
            CachingService.Instance.RefreshFolderViewData(item.FolderId);
        }

        /// <summary>
        /// The folder's pages meant for the content width, in the folder's order.
        /// </summary>
        public static IEnumerable<ViewPageData> GetPortalPages(string folderId, double contentWidth)
        {
            FolderViewData data = CachingService.Instance.GetFolderViewData(folderId);
            if (data == null || data.Pages == null)
                return new ViewPageData[0];
            return data.Pages.Where(p => p != null).FilterByContentSize(contentWidth).ToArray();
        }

        /// <summary>
        /// The named page of the folder; without a name (or when the name isn't found), the
        /// folder's default page, and last its first page.
        /// </summary>
        public static SilverlightPortalPage GetPortalPage(string folderId, string pageName, double contentWidth)
        {
            SilverlightPortalPage[] pages = GetPortalPages(folderId, contentWidth).OfType<SilverlightPortalPage>().ToArray();
            if (pages.Length == 0)
                return null;
            SilverlightPortalPage page = null;
            if (!string.IsNullOrEmpty(pageName))
            {
                string decoded = NavigationStateHelper.GetDecodedPageName(pageName);
                page = pages.FirstOrDefault(p => p.ViewPageName == pageName || p.ViewPageName == decoded);
            }
            if (page == null)
            {
                FolderViewData data = CachingService.Instance.GetFolderViewData(folderId);
                string defaultPage = data == null ? null : data.DefaultPageName;
                page = pages.FirstOrDefault(p => p.ViewPageName == defaultPage) ?? pages[0];
            }
            return page;
        }
    }
}
