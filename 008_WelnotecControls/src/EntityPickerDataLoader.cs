/*
 * Serves the entity picker's folder and entity data from server folder services, passing the same
 * entity types and filter names to every query. Single folders and entity headers are kept in
 * per-id dictionaries, and each dictionary has its own lock. Root, current, parent and shared
 * folders, recent items, favorites and the blind-pick flag are each fetched on first read and then
 * reused. Several of these reads write resolved ids back into the shared settings object. Refresh
 * clears only the favorites data, so all other cached values last as long as the loader.
 */
using DecisionsFramework.ServiceLayer.Services.Folder;
using System;
using System.Collections.Generic;
using System.Linq;
using DecisionsFramework;
using DecisionsFramework.ServiceLayer.Services;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.Data.ORMapper;
using NorbeTix.UI;
using DecisionsFramework.ServiceLayer.Utilities;

namespace Welnotec.Controls
{
	/// <summary>
	/// This class is responsible for keeping caches of entities etc.. to spare server roundtrips.
	/// </summary>
    public class EntityPickerDataLoader
    {
        /// <summary>
        /// The settings instance is kept by reference and later changed here (RootFolderId,
        /// CurrentFolderId, ExpandFolders), so callers holding the same object see those changes.
        /// </summary>
        public EntityPickerDataLoader(EntityTypeInfo[] types, string[] filters, EntityPickerSettings settings)
        {
            this.types = types;
            this.filters = filters;
            this.settings = settings;
        }

        public AbstractUserContext UserContext
        {
            // Read fresh on every access rather than stored, so each server call uses whatever
            // context is current at that moment.
            get { return NorbeTix.UI.SilverServices.Context; }
        }

        public EntityTypeInfo[] EntityTypes
        {
            get { return types; }
        }

        public EntityPickerSettings Settings
        {
            get { return settings; }
        }

        private Log log = new Log(typeof(EntityPickerDataLoader));

        #region Cached Data

        private string[] filters;
        private EntityPickerSettings settings;
        private EntityTypeInfo[] types;

        private FolderForTree rootFolder;
        public FolderForTree RootFolder
        {
            get
            {
                // When the fetch yields null (no id, folder not found, or a security error),
                // nothing is stored, so the next read tries again.
                if (rootFolder == null)
                {
                    this.ResolveSystemRootFolderId();

                    if (!String.IsNullOrEmpty(settings.RootFolderId))
                        this.rootFolder = FetchFolder(settings.RootFolderId);
                }
                return this.rootFolder;
            }
        }

        /// <summary>
        /// When no explicit root id is given, the system folder's id is stored into settings, so
        /// later reads of RootFolder and IsNeedToPickBlindly use it.
        /// </summary>
        private void ResolveSystemRootFolderId()
        {
            // Only fills an empty id. An explicit RootFolderId always takes precedence over
            // UseSystemFolderAsRoot.
            if (settings.UseSystemFolderAsRoot && String.IsNullOrEmpty(settings.RootFolderId))
                settings.RootFolderId = NorbeTix.UI.SilverServices.FolderService.GetSystemFolderID(
                    UserContext, settings.RootSystemFolder);
        }

        private FolderForTree currentFolder;
        public FolderForTree CurrentFolder
        {
            get
            {
                if (this.currentFolder == null)
                {
                    // With no current folder set, the navigation service's current folder is used,
                    // and its id is written back into settings.
                    if (String.IsNullOrWhiteSpace(settings.CurrentFolderId))
                        settings.CurrentFolderId = NorbeTix.UI.LocalServices.LocalServicesHelper.NavigationService.CurrentFolderId;

                    if (!String.IsNullOrEmpty(settings.CurrentFolderId))
                        this.currentFolder = FetchFolder(settings.CurrentFolderId);
                }
                return this.currentFolder;
            }
        }

        private FolderForTree parentFolder;
        public FolderForTree ParentFolder
        {
            get
            {
                if (this.parentFolder == null)
                {
                    // Reading this first loads CurrentFolder; its EntityFolderID is the id of the
                    // folder that contains it.
                    if (this.CurrentFolder != null && !String.IsNullOrEmpty(this.CurrentFolder.EntityFolderID))
                        this.parentFolder = FetchFolder(this.CurrentFolder.EntityFolderID);
                }
                return this.parentFolder;
            }
        }

        private FolderForTree sharedFolder = null;
        public FolderForTree SharedFolder
        {
            get
            {
                if (this.sharedFolder == null)
                {
                    // The id of the system Shared folder is looked up again on every read until a
                    // folder has been fetched.
                    string sharedFolderId = NorbeTix.UI.SilverServices.FolderService.GetSystemFolderID(this.UserContext, SystemFolder.Shared);
                    if(!String.IsNullOrEmpty(sharedFolderId))
                        this.sharedFolder = FetchFolder(sharedFolderId);
                }
                return this.sharedFolder;
            }
        }

        private EntityHeaderData[] recentItems;
        public EntityHeaderData[] RecentItems
        {
            get
            {
                if (recentItems == null)
                {
                    // A null result is replaced by an empty array, so even an empty answer is
                    // cached and the server is not asked again.
                    recentItems = 
						NorbeTix.UI.SilverServices.RecentPickedEntityService.GetMyRecentPickedEntities(this.UserContext, types, filters) ?? new EntityHeaderData[0];
                }
                return recentItems;
            }
        }

        private FavoriteReturn[] favoritesData;
        public FavoriteReturn[] FavoritesData
        {
            get
            {
                // A null answer leaves the field null, so the next read queries the server again.
                return favoritesData ?? (favoritesData = NorbeTix.UI.SilverServices.FolderService.GetMyFavoriteEntities(this.UserContext, types, filters));
            }
        }

        private EntityHeaderData[] favoriteItems;
		public EntityHeaderData[] FavoriteItems
		{
			get
			{
				if (favoriteItems == null)
				{
					List<EntityHeaderData> favEntities = new List<EntityHeaderData>();

					foreach (var fav in FavoritesData)
					{
						// Each favorite's header goes through the entity cache; favorites whose
						// header cannot be found are dropped from the list.
						EntityHeaderData entHeader = FetchEntityHeader(fav.ReferenceId);

						if (entHeader != null)
						{
							favEntities.Add(entHeader);
						}
					}

					favoriteItems = favEntities.ToArray();
				}
				return favoriteItems;
			}
		}

		/// <summary>
		/// Refreshes all the data kept in the cache
		/// </summary>
        public virtual void Refresh()
        {
            // Only the favorites data is cleared here; cached folders, entity headers, recent
            // items and the blind-pick flag all stay.
            RefreshFavorites();
        }

        private void RefreshFavorites()
        {
            this.favoriteItems = null;
            // Clearing both fields makes the next read of FavoriteItems reload FavoritesData
            // first; the settings line after this adds the Favorites flag without clearing other
            // expand flags.
            this.favoritesData = null;

            // We allow favorites
            settings.ExpandFolders |= PickerFolders.Favorites;
        }
        #endregion

        #region Data Fetch

        object lockFetchFolder = new object();

        // This is the cache of folders that are picked, so no repeated calls to the server are needed
        Dictionary<string, FolderForTree> foldersCache = new Dictionary<string, FolderForTree>();
        /// <summary>
        /// folderId must not be null, because Dictionary lookups throw on a null key.
        /// </summary>
        internal FolderForTree FetchFolder(string folderId)
        {
            // The server call runs while the lock is held, so concurrent requests for any folder
            // wait for each other rather than fetching the same folder twice.
            lock (lockFetchFolder)
            {
                FolderForTree folder = null;

                if (foldersCache.ContainsKey(folderId))
                    folder = foldersCache[folderId];
                else
                {
                    try
                    {
                        folder = NorbeTix.UI.SilverServices.FolderService.GetFolderForTreeById(
							this.UserContext, folderId);

                        if (folder != null)
                            foldersCache[folderId] = folder;
                    }
                    catch (Exception e)
                    {
                        // An error whose message starts with "[SecurityException]" is treated as
                        // "no access": it returns null and nothing is cached. Any other error is
                        // rethrown.
                        if (!e.Message.StartsWith("[SecurityException]"))
                            throw;
                    }
                }

                return folder;
            }
        }

        object lockFetchEntity = new object();

        Dictionary<string, EntityHeaderData> entitiesCache = new Dictionary<string, EntityHeaderData>();
        /// <summary>
        /// Uses the same caching pattern as FetchFolder, with its own lock, but does not catch
        /// errors, so a failing lookup propagates to the caller.
        /// </summary>
        internal EntityHeaderData FetchEntityHeader(string entityId)
        {
            lock (lockFetchEntity)
            {
                EntityHeaderData ed = null;

                if (entitiesCache.ContainsKey(entityId))
                    ed = entitiesCache[entityId];
                else
                {
                    ed = NorbeTix.UI.SilverServices.FolderService.GetEntityByID(this.UserContext, entityId);

                    if (ed != null)
                        entitiesCache[entityId] = ed;
                }

                return ed;
            }
        }

        internal FolderForTree[] FetchRootFolders()
        {
            // A null reply from the service becomes an empty array, so callers can loop over the
            // result without null checks.
            return NorbeTix.UI.SilverServices.FolderService.GetRootFoldersWithFilters(
				this.UserContext, types, filters) ?? new FolderForTree[0];
        }

        internal FolderForTree[] FetchSubFolders(string folderId)
        {
            return NorbeTix.UI.SilverServices.FolderService.GetSubFoldersWithFilters(
				this.UserContext, types, folderId, filters) ?? new FolderForTree[0];
        }

        public virtual EntityHeaderData[] FetchEntities(string folderId)
        {
            return NorbeTix.UI.SilverServices.FolderService.GetEntitiesWithFilters(
				this.UserContext, types, folderId, filters) ?? new EntityHeaderData[0];
        }

        internal EntityHeaderData[] FetchEntitiesOfType(EntityTypeInfo ofType)
        {
			EntityHeaderData[] results = NorbeTix.UI.SilverServices.FolderService.GetEntitiesWithFilters(
				this.UserContext, new[] { ofType }, null, filters);

			if (results == null)
			{
				results = new EntityHeaderData[0];
			}

			return results;
        }

        public virtual EntityHeaderData[] SearchEntities(string searchText)
        {
            return NorbeTix.UI.SilverServices.FolderService.SearchEntitiesWithFilters(
				this.UserContext, types, null, searchText ?? String.Empty, filters) ?? new EntityHeaderData[0];
        }

        internal bool EntityCanBePicked(EntityHeaderData entity)
        {
            try
            {
                // A type entry matches on EntityTypeName. Its ExtensionTypeName must also match
                // unless that entry leaves it empty. Only a matching entity goes on to the
                // server-side filter check.
                if (types.Any(t => t.EntityTypeName == entity.TypeName
                    && (String.IsNullOrEmpty(t.ExtensionTypeName) || t.ExtensionTypeName == entity.ExtensionTypeName)))
                    return NorbeTix.UI.SilverServices.FolderService.FilterEntity(this.UserContext, entity.Id, this.filters);

                return false;
            }
            catch (Exception e)
            {
                // Any failure, including one from the filter call, is logged and the entity counts
                // as not pickable.
                log.LogError(this, e);
                return false;
            }
        }
        #endregion Data Fetch

		#region Blind picking

		private bool? blindPickMode;

		internal EntityHeaderData FetchEntityHeaderBlindly(string entityName)
		{
			return NorbeTix.UI.SilverServices.EntityPickerService.GetBlindPickEntityHeader(
					this.UserContext, this.types, this.filters, entityName);
		}

		internal bool IsNeedToPickBlindly()
		{
			// The answer does not depend on RootFolder having been read first.
			this.ResolveSystemRootFolderId();

			// With no root folder id, blind picking is off and the service is not called.
			if (String.IsNullOrEmpty(this.Settings.RootFolderId))
				return false;

			// Computed once per loader and never cleared, including by Refresh.
			if (!blindPickMode.HasValue)
				blindPickMode = NorbeTix.UI.SilverServices.EntityPickerService.IsNeedToPickBlindly(
					this.UserContext, this.types, this.Settings.RootFolderId);

			return blindPickMode.Value;
		}
		#endregion
    }
}
