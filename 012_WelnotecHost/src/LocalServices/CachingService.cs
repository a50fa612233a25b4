/*
 * Keeps four static in-memory caches behind one instance: folder tree items, folder view data, raw
 * form bytes, and arbitrary values with a keep time. Each dictionary has its own lock object, and
 * every access to a dictionary happens inside that lock. Expired entries are dropped by PurgeCache
 * during GetFolder, background view-data loads and GetData. Folder view data is loaded from
 * NavigationItemService only off the UI thread, gets a browse page added before it is stored, and
 * loads or refreshes can announce the change on the folder notification bus. ClearCaches empties
 * the folder, view-data and form caches but leaves the generic cache.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using DecisionsFramework;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.SL;
using DecisionsFramework.Utilities.Caching;
using DecisionsFramework.Utilities.Messaging;
using NorbeTix.UI;
using NorbeTix.UI.Logging;
using NorbeTix.UI.LocalServices;
using Welnotec.Host.NavigationData;
using StringComparison = System.StringComparison;

#endregion

namespace Welnotec.Host.LocalServices
{
    internal sealed class CachingService : ICachingService
    {
        private static readonly Log logger = SilverLog.CreateLog("CachingService");

        #region Lock Objects

        // ReSharper disable CollectionNeverQueried.Local
        private static readonly Dictionary<string, StoredItem<FolderForTree>> folderCache = new Dictionary<string, StoredItem<FolderForTree>>();
        private static readonly Dictionary<string, StoredItem<FolderViewData>> folderViewDataCache = new Dictionary<string, StoredItem<FolderViewData>>();
        /// <summary>
        /// Form bytes have no StoredItem wrapper and never expire; they leave only through
        /// StoreFolderData with empty data or through ClearCaches.
        /// </summary>
        private static readonly Dictionary<string, byte[]> formDataCache = new Dictionary<string, byte[]>();
        /// <summary>
        /// Values of any type, each wrapped with its own keep time; GetData checks the requested
        /// type on read.
        /// </summary>
        private static readonly Dictionary<string, StoredItem<object>> genericCache = new Dictionary<string, StoredItem<object>>();

        /// <summary>
        /// Each lock object is the dictionary's ICollection.SyncRoot, with a new object as the
        /// fallback; being static, every caller shares one lock per cache.
        /// </summary>
        private static readonly object folderCacheLockObject = (folderCache as System.Collections.ICollection).SyncRoot ?? new object();
        private static readonly object folderViewDataCacheLockObject = (folderViewDataCache as System.Collections.ICollection).SyncRoot ?? new object();
        private static readonly object formDataCacheLockObject = (formDataCache as System.Collections.ICollection).SyncRoot ?? new object();
        private static readonly object genericCacheLockObject = (genericCache as System.Collections.ICollection).SyncRoot ?? new object();

        // ReSharper restore CollectionNeverQueried.Local
        #endregion

        #region Singleton Pattern

        //Singleton
        public static readonly CachingService Instance;

        static CachingService()
        {
            Instance = new CachingService();
        }

        private CachingService()
        {
        }

        #endregion

        #region Clear

        /// <summary>
        /// Each dictionary is cleared under its own lock one after another, so the three clears are
        /// not one atomic step; the generic cache keeps its values.
        /// </summary>
        internal void ClearCaches()
        {
            lock (folderCacheLockObject)
            {
                folderCache.Clear();
            }
            ClearFolderViewDataCache();
            lock (formDataCacheLockObject)
            {
                formDataCache.Clear();
            }
        }

        internal void ClearFolderViewDataCache()
        {
            lock (folderViewDataCacheLockObject)
            {
                folderViewDataCache.Clear();
            }
        }

        #endregion

        #region Folder

        public FolderForTree GetFolder(string folderId)
        {
            if (folderId == null) return null;
            FolderForTree folder = null;
            lock (folderCacheLockObject)
            {
                // Expired entries are removed before the lookup, so an expired folder is fetched
                // again from the server.
                PurgeFolderCache();
                if (!folderCache.ContainsKey(folderId))
                {
                    // The server call runs while the lock is held, so other GetFolder callers wait
                    // for it; a null result is not cached and is retried next time.
                    folder = NavigationItemService.GetFolderById(folderId);
                    if (folder != null)
                    {
                        folderCache[folderId] = new StoredItem<FolderForTree>() {Data = folder};
                    }
                }
                else
                {
                    folder = folderCache[folderId].Data;
                }
            }
            return folder;
        }

        public void StoreFolder(FolderForTree folder)
        {
            if (folder == null) return;
            lock (folderCacheLockObject)
            {
                // Overwrites any entry under the folder's FolderID without purging.
                folderCache[folder.FolderID] = new StoredItem<FolderForTree>() {Data = folder};
            }
        }

        #endregion

        #region FolderViewData

        public FolderViewData GetFolderViewData(string folderId)
        {
            // Defaults to sending a change notification when a background load adds a new entry.
            return GetFolderViewData(folderId, true);
        }

        internal FolderViewData GetFolderViewData(string folderId, bool sendNotification)
        {
            // Blank or whitespace ids return null before the thread check.
            if (string.IsNullOrWhiteSpace(folderId)) return null;
            // On a background thread a missing entry is loaded from the server; on the UI thread
            // only the cache is read under its lock, so a miss there returns null and never loads
            // (it may wait while a worker holds the lock for a load).
            if (!SilverDispatcher.IsOnUIThread) return GetFolderViewDataOnBackgroundThread(folderId, sendNotification);
            return GetCachedFolderViewDataWithoutRefresh(folderId);
        }

        /// <summary>
        /// Reads only; expired entries are not purged here, so an entry stays readable until a
        /// background load, a removal or a clear drops it.
        /// </summary>
        internal FolderViewData GetCachedFolderViewDataWithoutRefresh(string folderId)
        {
            FolderViewData result = null;
            lock (folderViewDataCacheLockObject)
            {
                // IsFolderViewDataCached takes the same lock again; Monitor locks are reentrant
                // for the owning thread, so this does not deadlock.
                if (IsFolderViewDataCached(folderId))
                    result = folderViewDataCache[folderId].Data;
            }
            return result;
        }

        private FolderViewData GetFolderViewDataOnBackgroundThread(string folderId, bool sendNotification)
        {
            // A notification goes out only when this call inserted a new entry and the caller
            // asked for one; a cache hit sends nothing.
            if (UpdateCachedFolderViewData(folderId) && sendNotification)
            {
                INotificationBus bus = NotificationBusRepository.GetBus(KnownNotificationBuses.FolderNotificationBus);
                bus.Send(new FolderChangedMessage() { FolderId = folderId });
            }
            // The cache is read again afterwards, so the result is whatever the dictionary holds
            // at that moment, even when this call added nothing.
            return GetCachedFolderViewDataWithoutRefresh(folderId);
        }

        private bool UpdateCachedFolderViewData(string folderId)
        {
            bool didUpdate = false;
            if (!string.IsNullOrEmpty(folderId))
            {
                bool doesContain = false;
                lock (folderViewDataCacheLockObject)
                {
                    // Purge and load happen under one lock, so two threads asking for the same
                    // missing folder load it once and UI-thread readers wait during the server
                    // call.
                    PurgeFolderViewDataCache();
                    doesContain = folderViewDataCache.ContainsKey(folderId);
                    if (!doesContain)
                    {
                        FolderViewData data = NavigationItemService.GetFolderViewData(folderId);
                        if (data != null)
                        {
                            // Patching happens before insertion, so every loaded entry already
                            // carries its browse page.
                            PatchFolderViewData(data);
                            folderViewDataCache[folderId] = new StoredItem<FolderViewData>()
                            {
                                Data = data
                            };
                            didUpdate = true;
                        }
                    }
                }
            }
            return didUpdate;
        }

        public void StoreFolderViewData(string folderId, FolderViewData folderViewData)
        {
            // Stores without sending a change notification.
            StoreFolderViewData(folderId, folderViewData, false);
        }

        public void StoreFolderViewData(string folderId, FolderViewData folderViewData, bool sendNotificationMessage)
        {
            if (folderId == null) return;
            if (folderViewData == null) return;

            lock (folderViewDataCacheLockObject)
            {
                // The data is patched inside the lock before insertion, and the notification is
                // sent after the lock is released.
                PatchFolderViewData(folderViewData);
                folderViewDataCache[folderId] = new StoredItem<FolderViewData>() {Data = folderViewData};
            }
            if (sendNotificationMessage)
                NotificationBusRepository.GetBus(KnownNotificationBuses.FolderNotificationBus).Send(new FolderChangedMessage() { FolderId = folderId });
        }

        public void RemoveFolderViewData(string folderId)
        {
            if (folderId == null) return;
            lock (folderViewDataCacheLockObject)
            {
                if (folderViewDataCache.ContainsKey(folderId))
                {
                    folderViewDataCache.Remove(folderId);
                    // Logs only when an entry was actually removed.
                    logger.LogDebug(null, "Removed cached FolderViewData for folder {0}", folderId);
                }
            }
        }

        public void UpdateSilverlightPageTimestamp(string id, long timestamp)
        {
            lock (folderViewDataCacheLockObject)
            {
                // Sets TimeStamp on every cached SilverlightPortalPage whose
                // ConfigurationStorageID equals id under invariant-culture comparison; a null id
                // matches the null storage id of the browse pages added by PatchFolderViewData.
                foreach (FolderViewData fvd in folderViewDataCache.Values.Select(item => item.Data))
                {
                    foreach (SilverlightPortalPage p in (fvd.Pages ?? new ViewPageData[0]).OfType<SilverlightPortalPage>())
                    {
                        if (String.Compare(p.ConfigurationStorageID, id, StringComparison.InvariantCulture) == 0)
                        {
                            p.TimeStamp = timestamp;
                        }
                    }
                }
            }
        }

        private static void PatchFolderViewData(FolderViewData folderViewData)
        {
            if (folderViewData == null) return;

            // This adds a page on every call; data that has already been patched gets a second
            // browse page if it is patched again. A folder sent without pages starts from none.
            List<ViewPageData> pages = (folderViewData.Pages ?? new ViewPageData[0]).ToList();
            string defaultPage = folderViewData.DefaultPageName;

            // The browse page goes first with Order 0 and becomes the default only when the folder
            // named none; for example a default of Reports stays Reports.
            if (folderViewData.ShowBrowseView)
            {
                pages.Insert(0, new SilverlightPortalPage()
                {
                    Order = 0,
                    ConfigurationStorageID = null,
                    ViewPageName = PortalSettingsServiceHelper.BrowsePageName,
                });
                folderViewData.DefaultPageName = defaultPage ?? PortalSettingsServiceHelper.BrowsePageName;
            }
            // When ShowBrowseView is false the pages are only copied into a new array, with null
            // becoming an empty array.
            folderViewData.Pages = pages.ToArray();
        }

        public void RefreshFolderViewData(string folderId)
        {
            // On the UI thread the work moves to a background thread and the method returns at
            // once.
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartSafeThread(RefreshFolderViewData, folderId);
                return;
            }
            // Unlike the background load path, this always asks the server and overwrites the
            // cached entry, then notifies; a null reply leaves the cache unchanged.
            FolderViewData viewData = NavigationItemService.GetFolderViewData(folderId);
            if (viewData != null)
            {
                StoreFolderViewData(folderId, viewData, true);
            }
        }

        internal bool IsFolderViewDataCached(string folderId)
        {
            if (folderId == null) return false;
            lock (folderViewDataCacheLockObject)
            {
                return folderViewDataCache.ContainsKey(folderId);
            }
        }

        /*
         * Folder View Data Helpers
         */

        public DataPair[] GetViewData(string folderId)
        {
            // These helpers go through GetFolderViewData, so on the UI thread they see only cached
            // data, and off it they may load from the server; a miss gives an empty array.
            FolderViewData viewData = GetFolderViewData(folderId);
            return viewData != null ? viewData.FolderData : new DataPair[0];
        }

        public void StoreViewData(string folderId, DataPair[] folderData)
        {
            FolderViewData viewData = GetFolderViewData(folderId);
            // Writes into the cached object itself, so later reads of that entry see the new data;
            // with no view data available nothing happens.
            if (viewData != null) viewData.FolderData = folderData;
        }

        public IEnumerable<BaseActionType> GetFolderActions(string folderId)
        {
            BaseActionType[] actions = new BaseActionType[0];
            FolderViewData viewData = GetFolderViewData(folderId);
            if (viewData != null) actions = viewData.FolderActions;
            return actions;
        }

        public IEnumerable<ActionHeader> GetFolderActionHeaders(string folderId)
        {
            ActionHeader[] actions = new ActionHeader[0];
            FolderViewData viewData = GetFolderViewData(folderId);
            if (viewData != null) actions = viewData.ActionHeaders;
            return actions;
        }

        #endregion

        #region FolderForms

        public void StoreFolderData(string key, byte[] data)
        {
            lock (formDataCacheLockObject)
            {
                // Null or empty bytes remove the key instead of storing it; a null key makes the
                // Dictionary throw ArgumentNullException.
                if (data == null || data.Length == 0)
                {
                    if (formDataCache.ContainsKey(key))
                        formDataCache.Remove(key);
                }
                else formDataCache[key] = data;
            }
        }

        /// <summary>
        /// Returns null on a miss; each call logs a hit or a miss at debug level.
        /// </summary>
        public byte[] GetFolderData(string key)
        {
            byte[] data = null;
            lock (formDataCacheLockObject)
            {
                if (formDataCache.ContainsKey(key))
                {
                    logger.LogDebug(null, "Cache hit. Form data loaded from cache.");
                    data = formDataCache[key];
                }
                else
                {
                    logger.LogDebug(null, "Cache miss. Form data is not cached.");
                }
            }
            return data;
        }

        public bool IsFolderDataCached(string key)
        {
            bool result = false;
            // Unlike GetFolderData, a null or empty key just reports false instead of reaching the
            // Dictionary.
            if (!string.IsNullOrEmpty(key))
            {
                lock (formDataCacheLockObject)
                {
                    result = formDataCache.ContainsKey(key);
                }
            }
            return result;
        }

        #endregion

        #region Helpers

        private static void PurgeFolderCache()
        {
            PurgeCache(folderCache, folderCacheLockObject);
        }

        private static void PurgeFolderViewDataCache()
        {
            PurgeCache(folderViewDataCache, folderViewDataCacheLockObject);
        }

        private static void PurgeCache<T>(IDictionary<string, StoredItem<T>> cache, object lockObject)
        {
            if (cache == null) return;
            // Every caller shown already holds this lock object, so this is a reentrant acquire.
            lock (lockObject ?? new object())
            {
                // Keys are gathered first and removed afterwards, because removing from a
                // Dictionary while enumerating its Keys throws InvalidOperationException.
                List<string> toRemove = new List<string>();
                foreach (string key in cache.Keys)
                {
                    if (cache[key].ShouldPurge)
                        toRemove.Add(key);
                }
                foreach (string key in toRemove)
                {
                    cache.Remove(key);
                }
            }
        }

        #endregion

        #region Generic Caching

        public void StoreData<T>(string key, T value)
        {
            // The default keep time is three minutes.
            StoreData(key, value, TimeSpan.FromMinutes(3));
        }

        public void StoreData<T>(string key, T value, TimeSpan keep)
        {
            // Null, empty or whitespace keys throw ArgumentNullException here, in RemoveData and
            // in GetData.
            if (string.IsNullOrWhiteSpace(key))
                throw new ArgumentNullException("key");
            if (value == null)
            {
                // Storing null removes the key, so GetData cannot tell a stored null from a
                // missing entry and returns default either way.
                RemoveData(key);
            }
            else
            {
                lock (genericCacheLockObject)
                {
                    // Replaces any earlier entry under the key, together with its keep time.
                    genericCache[key] = new StoredItem<object>()
                    {
                        Data = value,
                        Keep = keep
                    };
                }
            }
        }

        public void RemoveData(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
                throw new ArgumentNullException("key");
            lock (genericCacheLockObject)
            {
                if (genericCache.ContainsKey(key))
                    genericCache.Remove(key);
            }
        }

        public T GetData<T>(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
                throw new ArgumentNullException("key");
            lock (genericCacheLockObject)
            {
                // Expired items are purged before the lookup, so an expired key reads as a miss.
                PurgeCache(genericCache, genericCacheLockObject);
                if (genericCache.ContainsKey(key))
                {
                    StoredItem<object> item = genericCache[key];
                    // A hit is renewed before its type is checked.
                    item.Renew();
                    // A mismatched type throws instead of returning default; for example storing
                    // an int and asking GetData<string> throws, while GetData<object> returns it
                    // boxed.
                    if (!(item.Data is T))
                        throw new InvalidOperationException("Invalid type on cached item.");
                    return (T)item.Data;
                }
                else
                {
                    // A miss returns default(T), such as 0 for int or null for reference types.
                    return default(T);
                }
            }
        }

        #endregion
    }
}
