/*
 * Builds the node list for one level of an entity picker tree on a background thread, then reports
 * success or failure through events raised on the UI thread. A model created with only a data
 * loader is the root level. It can show the currently picked entity, extra root nodes, and a set
 * of virtual and real folders such as Favorites, Recent, Parent, Current, Root, Shared and All. A
 * model created with a folder id lists that folder's subfolders first and then its entities.
 * Subclasses fetch folders and entities and create the nodes, while filtering by the loader's
 * visibility settings and marking favorites happen here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using NorbeTix.UI.Tree;
using DecisionsFramework;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.SL;
using DecisionsFramework.Utilities;

namespace Welnotec.Controls
{
    public abstract class AbstractEntityPickerTreeModel : ISilverTreeAsyncModel
    {
        /// <summary>
        /// Ids of the virtual folders; subclasses compare a folder id against these to decide what
        /// to load instead of asking the loader for a real folder.
        /// </summary>
        protected const string ALL_FOLDERS_ID = "ALL_FOLDERS_FFEEDCD7-6D9A-45A2-B288-D956F90E01EC";
        protected const string RECENT_FOLDER_ID = "RECENTS_FOLDER_ACF4DB50-7CA6-4122-85D4-C434095C425F";
        protected const string FAVORITES_FOLDER_ID = "FAVORITES_FOLDER_1E3BB419-730B-4475-AB8D-D3A4F14D58C1";

        /// <summary>
        /// Display labels for the virtual folders shown at the root level.
        /// </summary>
        protected const string ALL_FOLDERS_NAME = "[All]";
        protected const string FAVORITES_FOLDER_NAME = "[Favorites]";
        protected const string RECENT_FOLDER_NAME = "[Recent]";

        protected Log log = new Log("Picker Tree Model");
        protected EntityPickerDataLoader dataLoader;
        private readonly string folderId;
        private bool isRoot = false;
        /// <summary>
        /// Three-state load flag: null means loading has not started, false means the background
        /// load is running or has failed, and true means nodes is complete.
        /// </summary>
        private bool? initialized;
        private Thread initializeThread;
        /// <summary>
        /// Filled only by InitializeAsync and read through Nodes once initialized is true.
        /// </summary>
        private List<ISilverNodeModel> nodes;

        /// <summary>
        /// Root-level constructor; isRoot selects the root branch of InitializeAsync.
        /// </summary>
        protected AbstractEntityPickerTreeModel(EntityPickerDataLoader data)
        {
            if (data == null) throw new ArgumentNullException("data");

            this.dataLoader = data;
            isRoot = true;
        }

        /// <summary>
        /// Folder-level constructor; the chained constructor first sets isRoot to true, so it is
        /// cleared again here once the null check has run.
        /// </summary>
        protected AbstractEntityPickerTreeModel(string folderId, EntityPickerDataLoader data)
            : this(data)
        {
            this.folderId = folderId;
            this.isRoot = false;
        }

        public void Initialize()
        {
            // Any non-null state returns early, so a call made while loading, after success or
            // after a failure starts no new thread; ReInitialize clears the flag to force a
            // reload.
            if (initialized != null) return;

            initializeThread = new Thread(InitializeAsync);
            // Marked as running before the thread starts, so IsInitialized stays false until
            // InitializeAsync sets it to true.
            initialized = false;
            initializeThread.Start();
        }

        public event EventHandler Initialized;

        private void OnInitialized()
        {
            // When called from the load thread, the method re-dispatches itself through
            // SilverDispatcher and returns, so handlers always run on the UI thread.
            if (!SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.Send(OnInitialized);
                return;
            }

            if (Initialized != null)
                Initialized(this, EventArgs.Empty);
        }

        public event EventHandler<SilverTreeAsyncModelErrorArgs> InitializeError;

        private void OnInitializeError(Exception ex)
        {
            // Same UI-thread marshaling as OnInitialized, with the exception passed along.
            if (!SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.Send<Exception>(OnInitializeError, ex);
                return;
            }

            if (InitializeError != null)
                InitializeError(this, new SilverTreeAsyncModelErrorArgs(ex));
        }

        public bool IsInitialized
        {
            get { return this.initialized ?? false; }
        }

        public ISilverNodeModel[] Nodes
        {
            // Before loading completes this returns an empty array rather than null or a partial
            // list; afterwards it returns an array built from nodes.
            get { return (IsInitialized ? nodes.ToArray() : null) ?? new ISilverNodeModel[0]; }
        }

        internal void ReInitialize()
        {
            // Clearing to null lets Initialize start a fresh background load that replaces nodes.
            this.initialized = null;
            Initialize();
        }

        private void InitializeAsync()
        {
            try
            {
                // A new list for each load, so a reload never appends to nodes from an earlier
                // run.
                nodes = new List<ISilverNodeModel>();

                if (isRoot)
                {
                    // The picked-item node is added first so it heads the root level.
                    if (this.ShowCurrentlyPickedNode && !string.IsNullOrEmpty(this.dataLoader.Settings.PickedEntityId))
                    {
                        AddPickedItemNode();
                    }

                    var rootNodes = CreateAdditionalRootNodes();
                    // RootNodesOverFolders decides whether the extra root nodes go before the
                    // folders (here) or after them (below); only one of the two AddRange calls can
                    // run.
                    if (this.RootNodesOverFolders)
                        if (ArrayUtilities.IsNotEmpty(rootNodes)) nodes.AddRange(rootNodes);

                    var folders = this.GetRootFolders();
                    if (folders != null)
                    {
                        // Sorted by the Order each folder was given, e.g. Favorites 0, Recent 1,
                        // All 100, regardless of the order GetRootFolders added them in.
                        folders = folders.OrderBy(rf => rf.Order);
                        foreach (var folder in folders)
                        {
                            // Virtual folders carry no FolderForTree, so only real folders are
                            // checked against the folder visibility setting.
                            if (folder.Folder != null && !IncludeFolder(folder.Folder)) continue;

                            ISilverNodeModel node = this.CreateFolderNode(folder);
                            if (node != null) nodes.Add(node);
                        }
                    }

                    if (!this.RootNodesOverFolders)
                        if (ArrayUtilities.IsNotEmpty(rootNodes)) nodes.AddRange(rootNodes);
                }
                else
                {
                    var folders = GetSubFolders(this.folderId);
                    if (folders != null && folders.Length > 0)
                    {
                        foreach (var folder in folders)
                        {
                            if (folder == null || (folder.Folder != null && !IncludeFolder(folder.Folder))) continue;

                            ISilverNodeModel node = this.CreateFolderNode(folder);
                            if (node == null) continue;
                            nodes.Add(node);
                        }
                    }

                    // A null result from GetPickableItems is treated as no entities.
                    var entities = GetPickableItems(this.folderId) ?? new EntityHeaderData[0];
                    foreach (var entity in entities)
                    {
                        if (!this.IncludeEntity(entity)) continue;

                        bool isFavorite = false;
                        string overrideName = null;

                        // An entity counts as a favorite when a favorites entry references its id;
                        // the saved favorite name replaces the entity name only inside the
                        // Favorites folder, and elsewhere overrideName stays null.
                        var favoriteEntry = this.dataLoader.FavoritesData.FirstOrDefault(fr => fr.ReferenceId == entity.Id);
                        if (favoriteEntry != null)
                        {
                            isFavorite = true;
                            overrideName = (this.folderId == FAVORITES_FOLDER_ID) ? favoriteEntry.Name : null;
                        }

                        var node = this.CreatePickableNode(entity, isFavorite, overrideName);
                        if (node != null) nodes.Add(node);
                    }
                }

                // Set only after nodes is fully built, because Nodes reads the list as soon as
                // this is true.
                this.initialized = true;
                OnInitialized();
            }
            catch (Exception ex)
            {
                // An exception leaves initialized at false, so Initialize will not retry;
                // ReInitialize is needed to load again.
                OnInitializeError(ex);
            }
        }

        /// <summary>
        /// Builds the root folder list from the ShowFolders flags, and each folder's expanded state
        /// comes from the matching ExpandFolders flag. Favorites and Recent are added only when
        /// their filtered lists are non-empty, and Parent, Current, Root and Shared only when the
        /// loader has that folder. The Order values fix the final sequence used by InitializeAsync.
        /// </summary>
        protected virtual IEnumerable<PickerFolder> GetRootFolders()
        {
            var list = new List<PickerFolder>();

            if (this.dataLoader.Settings.ShowFolders.HasFlag(PickerFolders.Favorites) && HasFavorites())
            {
                 list.Add(new PickerFolder(FAVORITES_FOLDER_ID, FAVORITES_FOLDER_NAME, true, false)
                {
                    Order = 0,
                    IsExpanded = this.dataLoader.Settings.ExpandFolders.HasFlag(PickerFolders.Favorites)
                });
            }

            if (this.dataLoader.Settings.ShowFolders.HasFlag(PickerFolders.Recents) && HasRecents())
            {
                list.Add(new PickerFolder(RECENT_FOLDER_ID, RECENT_FOLDER_NAME, true, false)
                {
                    Order = 1,
                    IsExpanded = this.dataLoader.Settings.ExpandFolders.HasFlag(PickerFolders.Recents)
                });
            }

            if (this.dataLoader.Settings.ShowFolders.HasFlag(PickerFolders.Parent) && this.dataLoader.ParentFolder != null)
            {
                // Real folders wrap the loader's FolderForTree and get a bracketed label built
                // from its name, e.g. a parent folder named Reports shows as [Parent: Reports].
                list.Add(new PickerFolder(this.dataLoader.ParentFolder, string.Format("[Parent: {0}]", this.dataLoader.ParentFolder.FolderName), false)
                {
                    Order = 2,
                    IsExpanded = this.dataLoader.Settings.ExpandFolders.HasFlag(PickerFolders.Parent)
                });
            }

            if (this.dataLoader.Settings.ShowFolders.HasFlag(PickerFolders.Current) && this.dataLoader.CurrentFolder != null)
            {
                list.Add(new PickerFolder(this.dataLoader.CurrentFolder, string.Format("[Current: {0}]", this.dataLoader.CurrentFolder.FolderName), false)
                {
                    Order = 3,
                    IsExpanded = this.dataLoader.Settings.ExpandFolders.HasFlag(PickerFolders.Current)
                });
            }

            if (this.dataLoader.Settings.ShowFolders.HasFlag(PickerFolders.Root) && this.dataLoader.RootFolder != null)
            {
                // The root folder keeps its plain name, without a bracketed prefix.
                list.Add(new PickerFolder(this.dataLoader.RootFolder, this.dataLoader.RootFolder.FolderName, false)
                {
                    Order = 4,
                    IsExpanded = this.dataLoader.Settings.ExpandFolders.HasFlag(PickerFolders.Root)
                });
            }

            if (this.dataLoader.Settings.ShowFolders.HasFlag(PickerFolders.Shared) && this.dataLoader.SharedFolder != null)
            {
                list.Add(new PickerFolder(this.dataLoader.SharedFolder, string.Format("[Shared: {0}]", this.dataLoader.SharedFolder.FolderName), this.dataLoader.Settings.ExpandFolders.HasFlag(PickerFolders.Shared))
                {
                    Order = 5,
                    IsExpanded = this.dataLoader.Settings.ExpandFolders.HasFlag(PickerFolders.Shared)
                });
            }

            // All depends on no loader folder and is added whenever its flag is set; Order 100
            // places it after the others.
            if (this.dataLoader.Settings.ShowFolders.HasFlag(PickerFolders.All))
            {
                list.Add(new PickerFolder(ALL_FOLDERS_ID, ALL_FOLDERS_NAME, true, false)
                {
                    Order = 100,
                    IsExpanded = this.dataLoader.Settings.ExpandFolders.HasFlag(PickerFolders.All)
                });
            }

            return list;
        }

        /// <summary>
        /// Base defaults return no entities, no subfolders and no extra root nodes, so a subclass
        /// overrides only what its tree needs.
        /// </summary>
        protected virtual EntityHeaderData[] GetPickableItems(string folderId)
        {
            return new EntityHeaderData[0];
        }

        protected virtual PickerFolder[] GetSubFolders(string folderId)
        {
            return new PickerFolder[0];
        }

        protected virtual ISilverNodeModel[] CreateAdditionalRootNodes()
        {
            return new ISilverNodeModel[0];
        }

        protected abstract BasePickableEntityNodeModel<ISilverTreeModel> CreatePickableNode(EntityHeaderData entityHeader, bool isFavorite = false, string overrideName = null);
        protected abstract ISilverNodeModel CreateFolderNode(PickerFolder pickerFolder);

        /// <summary>
        /// When true and the settings name a picked entity, the root level starts with a selected
        /// node for that entity.
        /// </summary>
        protected virtual bool ShowCurrentlyPickedNode { get { return true; } }

        /// <summary>
        /// Returns without adding a node when the picked id cannot be fetched or the entity is
        /// filtered out by the visibility setting. The label is "Picked: " followed by the favorite
        /// name if one exists, else the entity name, e.g. Picked: Monthly Report.
        /// </summary>
        private void AddPickedItemNode()
        {
            var entityHeader = this.dataLoader.FetchEntityHeader(this.dataLoader.Settings.PickedEntityId);
            if (entityHeader == null) return;
            if (!IncludeEntity(entityHeader)) return;

            bool isFavorite = false;
            string titleName = entityHeader.EntityName;
            var favoriteEntry = dataLoader.FavoritesData.FirstOrDefault(fr => fr.ReferenceId == entityHeader.Id);
            if (favoriteEntry != null)
            {
                isFavorite = true;
                titleName = favoriteEntry.Name;
            }

            var node = this.CreatePickableNode(entityHeader, isFavorite, string.Format("Picked: {0}", titleName));
            if (node != null)
            {
                // Marked as selected so the tree shows the current pick as chosen.
                node.IsSelected = true;
                nodes.Add(node);
            }
        }

        /// <summary>
        /// Recomputed on every access: the loader's items are filtered by IncludeEntity and sorted
        /// by name, and the result is null if the loader returns null.
        /// </summary>
        protected EntityHeaderData[] RecentPickedItems
        {
            get { return NormalizeEntityHeaders(this.dataLoader.RecentItems); }
        }

        protected EntityHeaderData[] FavoriteItems
        {
            get { return NormalizeEntityHeaders(this.dataLoader.FavoriteItems); }
        }

        /// <summary>
        /// Gives the Recent and Favorites folders a note with their item count after filtering,
        /// e.g. three visible favorites give "3"; other folders get null.
        /// </summary>
        protected string GetTheNoteForFolder(string forFolderId)
        {
            string note = null;
            if (forFolderId == RECENT_FOLDER_ID)
                note = string.Format("{0}", RecentPickedItems.Length);

            if (forFolderId == FAVORITES_FOLDER_ID)
                note = string.Format("{0}", FavoriteItems.Length);

            return note;
        }

        /// <summary>
        /// Used by GetRootFolders to leave out an empty Recent or Favorites folder.
        /// </summary>
        protected bool HasRecents()
        {
            return !ArrayUtilities.IsEmpty(RecentPickedItems);
        }

        protected bool HasFavorites()
        {
            return !ArrayUtilities.IsEmpty(FavoriteItems);
        }

        /// <summary>
        /// Null input gives null rather than an empty array; otherwise the result keeps only
        /// included entities, ordered by name.
        /// </summary>
        protected EntityHeaderData[] NormalizeEntityHeaders(EntityHeaderData[] entityHeaders)
        {
            if (entityHeaders == null) return null;

            return entityHeaders
                .Where(IncludeEntity)
                .OrderBy(eh => eh.EntityName)
                .ToArray();
        }

        protected virtual bool IncludeEntity(EntityHeaderData entity)
        {
            if (entity == null) return false;

            // Any visibility value other than the two handled cases throws, and inside
            // InitializeAsync that ends the load through InitializeError.
            switch (this.dataLoader.Settings.EntityVisibility)
            {
                case PickerEntityVisibility.AllEntities:
                    return true;
                case PickerEntityVisibility.HidePrivateEntities:
                    return !entity.Hidden;
                default:
                    throw new InvalidOperationException("Unknown picker entities visibility encountered");
            }
        }

        protected FolderForTree[] NormalizeFolders(FolderForTree[] folders)
        {
            // Same contract as NormalizeEntityHeaders: null passes through, otherwise folders are
            // filtered by IncludeFolder and ordered by folder name.
            if (folders == null) return null;

            return folders
                .Where(IncludeFolder)
                .OrderBy(f => f.FolderName)
                .ToArray();
        }

        protected virtual bool IncludeFolder(FolderForTree folder)
        {
            if (folder == null) return false;

            // HidePrivateFolders also requires ShowInTree, while DisplayHiddenFolders only
            // excludes hidden folders; any other value throws.
            switch (this.dataLoader.Settings.FolderVisibility)
            {
                case PickerFolderVisibility.HidePrivateFolders:
                    return !folder.Hidden && folder.ShowInTree;
                case PickerFolderVisibility.DisplayHiddenFolders:
                    return !folder.Hidden;
                default:
                    throw new InvalidOperationException("Unknown picker folder visibility encountered");
            }
        }

        /// <summary>
        /// False by default, so extra root nodes are placed after the folders.
        /// </summary>
        protected virtual bool RootNodesOverFolders { get { return false; } }
    }
}
