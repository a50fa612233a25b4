/*
 * Supplies the top-level entries of a folder tree control, loading them on a background thread and
 * reporting back through events. A caller sets the Show flags and then calls Initialize, which
 * starts InitAsync on a new thread. InitAsync picks a folder source from the constructor arguments
 * (folder ID, system folder, label, element types or the all-configurations switch), wraps each
 * result in a FolderNode or ElementNode, sorts them and dispatches Initialized. GetDefaultFolders
 * builds the bracketed entries for the root, current and parent folders. The lazily cached
 * CurrentFolder and CurrentRootFolder feed both GetDefaultFolders and the sort order. Service
 * calls run under a session-based user context when a session ID was given, otherwise under the
 * default context.
 */
using NorbeTix.UI;
using NorbeTix.UI.Tree;
using DecisionsFramework.ServiceLayer.Utilities;
using System;
using System.Threading;
using DecisionsFramework.SL;
using System.Collections.Generic;
using NorbeTix.UI.LocalServices;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.Utilities;
using DecisionsFramework.Data.ORMapper;
using System.Linq;
using DecisionsFramework.ServiceLayer;

namespace Welnotec.Controls.General.Browser
{
    /// <summary>
    /// Each instance loads its entries once: after Initialized fires, further Initialize calls
    /// return at once, and Nodes then reflects the loaded list.
    /// </summary>
    public class FolderModel : ISilverTreeAsyncModel
    {
        #region Data Members

        /// <summary>
        /// Filled by InitAsync on the worker thread; the Nodes property hands out copies rather
        /// than this list.
        /// </summary>
        private readonly List<ISilverNodeModel> nodes = new List<ISilverNodeModel>();
        /// <summary>
        /// Set to true only inside the callback dispatched at the end of a successful load and
        /// never reset, so a loaded model is not loaded again.
        /// </summary>
        private bool initialized = false;
        /// <summary>
        /// Non-null from the moment Initialize starts a load until the dispatched success or error
        /// callback clears it; Initialize treats a non-null value as a load in progress.
        /// </summary>
        private Thread initThread = null;
        /// <summary>
        /// When true and no element types are given, the load lists the resolved root folder
        /// followed by the special entries instead of the folder's subfolders.
        /// </summary>
        private bool isInitializeNode = false;
        /// <summary>
        /// Null or empty means services are called with SilverServices.Context; otherwise a
        /// SessionUserContext carrying this value is built for each call.
        /// </summary>
        private string sessionID;
        private bool showCurrentFolderNode = false;
        private bool showRootFolderNode = false;
        private bool showParentFolderNode = false;        
        private string folderID;
        private string folderName;
        private DecisionsFramework.ServiceLayer.Services.Folder.Folder currentFolder = null;
        /// <summary>
        /// Set only by the system-folder constructor; when folderID is blank, InitAsync turns it
        /// into folderID by asking the folder service for that system folder's ID.
        /// </summary>
        private System.Nullable<DecisionsFramework.ServiceLayer.Services.Folder.SystemFolder> folder;
        /// <summary>
        /// Cached result of CurrentRootFolder; while the lookup is skipped or returns null it stays
        /// null and is attempted again on the next access.
        /// </summary>
        private FolderForTree currentRootFolder;
        /// <summary>
        /// Limits the listed folders to those holding configurations of these types; the
        /// all-configurations constructors leave it unassigned.
        /// </summary>
        private ElementType[] elementTypes;
        /// <summary>
        /// When true, children are FolderNodes built in all-configurations mode, and a model with a
        /// folder ID also lists that folder's element registrations.
        /// </summary>
        private bool allConfigurations;
        #endregion

        #region Constants
        /// <summary>
        /// Labels of the entries made by GetDefaultFolders; CurrentRootFolder also compares the
        /// model's own label with the parent and current labels to decide whether to skip its
        /// lookup.
        /// </summary>
        public const string PARENT_FOLDER_NAME = "[Parent Folder]";
        public const string CURRENT_FOLDER_NAME = "[Current Folder]";
        public const string ROOT_FOLDER_NAME = "[Root Folder]";
        #endregion

        #region Properties to Move
        public string FolderID
        {
            get
            {
                return folderID;
            }
        }

        public string FolderName
        {
            get
            {
                return folderName;
            }
        }
        #endregion

        /// <summary>
        /// Null unless the model was built from a system folder.
        /// </summary>
        public DecisionsFramework.ServiceLayer.Services.Folder.SystemFolder? Folder
        {
            get
            {
                return folder;
            }
        }

        public bool ShowCurrentFolderNode
        {
            get { return this.showCurrentFolderNode; }
            set
            {
                this.showCurrentFolderNode = value;
            }
        }

        public bool ShowRootFolderNode
        {
            get { return this.showRootFolderNode; }
            set
            {
                this.showRootFolderNode = value;
            }
        }

        public bool ShowParentFolderNode
        {
            get { return this.showParentFolderNode; }
            set
            {
                this.showParentFolderNode = value;
            }
        }

        /// <summary>
        /// Passed on to child FolderNodes and used to drop hidden folders in the subfolder path of
        /// InitAsync; the root-level and default folder sources are not filtered.
        /// </summary>
        private bool showHidden;
        public bool ShowHidden
        {
            get { return this.showHidden; }
            set { this.showHidden = value; }
        }

        /// <summary>
        /// Reads the navigation service's current folder ID on every access but fetches the folder
        /// only while nothing is cached, so once found the same Folder is returned even if
        /// navigation moves elsewhere; null when nothing is cached and no folder ID is current.
        /// </summary>
        public Folder CurrentFolder
        {
            get
            {
                string folderId = LocalServicesHelper.NavigationService.CurrentFolderId;

                if (currentFolder == null && !String.IsNullOrEmpty(folderId))
                {
                    AbstractUserContext user = String.IsNullOrEmpty(this.sessionID) ? SilverServices.Context :
                    new SessionUserContext() { SessionValue = this.sessionID };

                    currentFolder = SilverServices.FolderService.GetByID(user, folderId);

                }
                return currentFolder;
            }
        }

        /// <summary>
        /// Resolves the tree entry for folderID on first use; the lookup is skipped when there is
        /// no folder ID or when the model stands for the parent or current entry, while the root
        /// label is not excluded.
        /// </summary>
        public FolderForTree CurrentRootFolder
        {
            get
            {
                if (this.currentRootFolder == null)
                {
                    if (!String.IsNullOrEmpty(this.folderID))
                    {
                        // Equivalent to: the label is null, or it is neither PARENT_FOLDER_NAME
                        // nor CURRENT_FOLDER_NAME.
                        if (this.folderName == null || (this.folderName != null && this.folderName != PARENT_FOLDER_NAME && this.folderName != CURRENT_FOLDER_NAME))
                        {
                            AbstractUserContext user = String.IsNullOrEmpty(this.sessionID) ? SilverServices.Context :
                            new SessionUserContext() { SessionValue = this.sessionID };

                            this.currentRootFolder = SilverServices.CommonActionService.GetFolderForTreeByID(user, this.folderID);
                        }
                    }
                }
                return this.currentRootFolder;
            }
        }

        #region Constructors
        /// <summary>
        /// Main constructor for a folder given by ID; a null ID makes InitAsync list root folders
        /// or the special entries, depending on the label and element types.
        /// </summary>
        public FolderModel(string rootFolderId, string folderName, ElementType[] elementTypes, bool initializeNode, string sessionID)
        {
            this.folderID = rootFolderId;
            this.folderName = folderName;
            this.folder = null;
            this.elementTypes = elementTypes;
            this.isInitializeNode = initializeNode;
            this.sessionID = sessionID;
        }

        public FolderModel(string rootFolderId, string label, ElementType[] elementTypes, bool initializeNode)
            : this(rootFolderId, label, elementTypes, initializeNode, null)
        {
        }

        /// <summary>
        /// Starts from a system folder instead of an ID; the ID is resolved at load time, and calls
        /// use the default user context because no session ID is taken.
        /// </summary>
        public FolderModel(DecisionsFramework.ServiceLayer.Services.Folder.SystemFolder folder, string label, ElementType[] elementTypes, bool initializeNode)
        {
            this.folderID = null;
            this.folderName = label;
            this.folder = folder;
            this.elementTypes = elementTypes;
            this.isInitializeNode = initializeNode;
            this.sessionID = null;
        }

        public FolderModel(string rootFolderId, string label, bool allConfigurations, bool initializeNode)
            : this(rootFolderId, label, allConfigurations, initializeNode, null)
        {
        }

        /// <summary>
        /// All-configurations variant: element types stay unassigned, and allConfigurations
        /// switches node creation to the configuration mode.
        /// </summary>
        public FolderModel(string rootFolderId, string label, bool allConfigurations, bool initializeNode, string sessionID)
        {
            this.folderID = rootFolderId;
            this.folderName = label;
            this.folder = null;
            this.isInitializeNode = initializeNode;
            this.allConfigurations = allConfigurations;
            this.sessionID = sessionID;
        }
        #endregion
           
        #region Methods and EventHandlers
        /// <summary>
        /// Starts the load and returns immediately; completion is signalled by Initialized or
        /// InitializeError, and calls made after a successful load or while a load thread exists do
        /// nothing.
        /// </summary>
        public void Initialize()
        {
            if (this.initialized)
                return;

            // makes sure that more than 1 thread can't get passed the check for null
            if (this.initThread != null)
                return;

            // The worker runs InitAsync, and its result reaches listeners only through the
            // dispatched callbacks and the error event.
            this.initThread = new Thread(new ThreadStart(this.InitAsync));

            this.initThread.Start();
        }
        /// <summary>
        /// Raised from the dispatched callback after initialized is set, so handlers already see
        /// IsInitialized as true.
        /// </summary>
        public event EventHandler Initialized;

        /// <summary>
        /// Copies the delegate first so the null check and the call use the same handler list.
        /// </summary>
        private void InvokeInitialized(EventArgs e)
        {
            EventHandler handler = this.Initialized;

            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Raised directly on the worker thread, not through the dispatcher, carrying the exception
        /// that stopped the load.
        /// </summary>
        public event EventHandler<SilverTreeAsyncModelErrorArgs> InitializeError;
        private void InvokeInitializeError(SilverTreeAsyncModelErrorArgs e)
        {
            EventHandler<SilverTreeAsyncModelErrorArgs> handler = this.InitializeError;

            if (handler != null)
                handler(this, e);
        }

        public bool IsInitialized
        {
            get { return this.initialized; }
        }

        /// <summary>
        /// Returns a snapshot array; later additions to the model's list do not alter an array
        /// already returned.
        /// </summary>
        public ISilverNodeModel[] Nodes
        {
            get { return this.nodes.ToArray(); }
        }

        /// <summary>
        /// Runs the whole load in three stages: choose the folder source, wrap the folders as nodes
        /// in the order the branches below decide, then publish through the dispatcher. Any
        /// exception goes to the catch block, which reports it instead of rethrowing.
        /// </summary>
        internal void InitAsync()
        {
            // With no folder ID and no system folder, the model always switches the root entry on,
            // even if the caller asked for it off. GetDefaultFolders reads this flag later in the same run.
            if (string.IsNullOrEmpty(this.folderID) && !this.folder.HasValue)
            {
                this.ShowRootFolderNode = true;
            }

            // Returns without touching nodes if a previous load completed, so entries are not
            // appended twice.
            if (this.initialized)
                return;

            try
            {
                // Built once here and reused for every service call in this load.
                AbstractUserContext user = String.IsNullOrEmpty(this.sessionID) ? SilverServices.Context :
                    new SessionUserContext() { SessionValue = this.sessionID };

                //GetID
                if (string.IsNullOrWhiteSpace(this.folderID) && this.folder.HasValue)
                {
                    // From here on, a system-folder model takes the same branches as one built
                    // with that folder's ID.
                    this.folderID = SilverServices.FolderService.GetSystemFolderID(user, this.folder.Value);
                }

                List<FolderForTree> allFolders = new List<FolderForTree>();

                // gets the root folders
                FolderForTree[] folders;
                // Root level with element types: root folders limited to those holding matching
                // configurations; like the default folders below, these skip the hidden-folder
                // filter.
                if (string.IsNullOrEmpty(this.folderID) && !ArrayUtilities.IsEmpty(this.elementTypes))
                {
                    folders = SilverServices.CommonActionService.FindRootFoldersForTreeWithConfigForUser(user, this.elementTypes).ToArray();
                }

                else if (string.IsNullOrEmpty(this.folderID) && string.IsNullOrEmpty(this.folderName) && ArrayUtilities.IsEmpty(this.elementTypes))
                {
                    // No ID, no label and no element types: the special entries or, when only the
                    // root entry is on, the real root folders.
                    folders = this.GetDefaultFolders();
                }

                // gets the folders underneath of the root (available if FolderID is defined)
                else
                {
                    // When the model initializes a node and has no element types, it lists the
                    // resolved root folder followed by the special entries. CurrentRootFolder can
                    // return null, and then only the special entries are listed.
                    if (this.isInitializeNode && ArrayUtilities.IsEmpty(this.elementTypes))
                    {
                        if (CurrentRootFolder != null)
                            allFolders.Add(CurrentRootFolder);
                        allFolders.AddRange(GetDefaultFolders());
                    }
                    else
                    {

                        // Only a null ID matches here; an empty string falls through to the
                        // comparisons below.
                        if (this.folderID == null)
                        {
                            allFolders.AddRange(SilverServices.CommonActionService.GetRootFoldersForTree(user));
                        }
                        else if (this.CurrentFolder != null && this.folderID == this.CurrentFolder.FolderID)
                        {
                            // The ID is the navigation's current folder, so that folder's
                            // subfolders are listed.
                            allFolders.AddRange(SilverServices.FolderService.GetSubFoldersForTree(user, this.CurrentFolder.FolderID));
                        }
                        else if (this.CurrentFolder != null && this.folderID == this.CurrentFolder.EntityFolderID)
                        {
                            // The ID is the current folder's EntityFolderID, which is also the
                            // value GetDefaultFolders gives the parent entry.
                            allFolders.AddRange(SilverServices.FolderService.GetSubFoldersForTree(user, this.CurrentFolder.EntityFolderID));
                        }
                        else if (ArrayUtilities.IsEmpty(this.elementTypes))
                        {
                            allFolders.AddRange(SilverServices.FolderService.GetSubFoldersForTree(user, this.folderID));
                        }
                        else
                        {
                            // With element types, subfolders are limited to those holding matching
                            // configurations.
                            allFolders.AddRange(SilverServices.CommonActionService.FindSubFoldersForTreeWithConfigForUser(user, this.folderID, this.elementTypes));
                        }
                    }
                    // Hidden folders are dropped unless ShowHidden is set; this covers every
                    // source in this else branch, including the entries from GetDefaultFolders.
                    if (!this.ShowHidden)
                    {
                        folders = allFolders.Where(f => f.Hidden == false).ToArray();
                    }
                    else
                    {
                        folders = allFolders.ToArray();
                    }
                }

                // All-configurations mode builds its FolderNodes with the boolean constructor and
                // does not pass ShowHidden on to them.
                if (allConfigurations)
                {
                    this.nodes.AddRange(folders.Select(f => new FolderNode(f.FolderID, f.FolderName, this.allConfigurations, false, this.sessionID) { FullPath = f.FullPath, FolderBehaviourType = f.FolderBehaviorType }).ToArray());
                }
                else
                {
                    // Without element types, this branch and the next add the same FolderNodes and
                    // sort them the same way; this one applies when the ID is null, so
                    // CurrentRootFolder is null and only Favorites and Recent are pinned.
                    if (this.folderID == null && ArrayUtilities.IsEmpty(this.elementTypes))
                    {
                        this.nodes.AddRange(folders.Select(f => 
                            new FolderNode(
                                f.FolderID, 
                                f.FolderName, 
                                this.elementTypes, 
                                false, 
                                this.sessionID)
                            { FullPath = f.FullPath, FolderBehaviourType = f.FolderBehaviorType, Model = { ShowHidden = this.ShowHidden } }));

                        // Labels equal to Favorites, Recent or the resolved root folder's name are
                        // forced ahead by returning extreme values, and other labels sort by
                        // string.CompareTo. For example, Zeta, Favorites and Alpha come out as
                        // Favorites, Alpha, Zeta. The sort covers the whole nodes list.
                        this.nodes.Sort((node1, node2) =>
                        {
                            if (node1.Label.Equals(node2.Label))
                                return 0;

                            else if (node1.Label == "Favorites" || node1.Label == "Recent" || (this.CurrentRootFolder != null && node1.Label == this.CurrentRootFolder.FolderName))
                                return Int32.MinValue;
                            else if (node2.Label == "Favorites" || node2.Label == "Recent" || (this.CurrentRootFolder != null && node2.Label == this.CurrentRootFolder.FolderName))
                                return Int32.MaxValue;
                            else
                                return node1.Label.CompareTo(node2.Label);
                        });
                    }
                    else if (ArrayUtilities.IsEmpty(this.elementTypes))
                    {
                        // Same node building and pinned ordering for a non-null folder ID, where
                        // CurrentRootFolder may supply a third pinned name.
                        this.nodes.AddRange(folders.Select(f =>
                            new FolderNode(
                                f.FolderID, 
                                f.FolderName, 
                                this.elementTypes, 
                                false, 
                                this.sessionID)
                            { FullPath = f.FullPath, FolderBehaviourType = f.FolderBehaviorType, Model = { ShowHidden = this.ShowHidden } }));
                        this.nodes.Sort((node1, node2) =>
                        {
                            if (node1.Label.Equals(node2.Label))
                                return 0;

                            else if (node1.Label == "Favorites" || node1.Label == "Recent" || (this.CurrentRootFolder != null && node1.Label == this.CurrentRootFolder.FolderName))
                                return Int32.MinValue;
                            else if (node2.Label == "Favorites" || node2.Label == "Recent" || (this.CurrentRootFolder != null && node2.Label == this.CurrentRootFolder.FolderName))
                                return Int32.MaxValue;
                            else
                                return node1.Label.CompareTo(node2.Label);
                        });
                    }
                }

                // With element types, nodes are added with or without a folder ID and sorted
                // purely by label, with no pinned entries; the two branches differ only in their
                // conditions.
                if (!string.IsNullOrEmpty(this.folderID) && !ArrayUtilities.IsEmpty(this.elementTypes))
                {
                    this.nodes.AddRange(folders.Select(f => 
                        new FolderNode(f.FolderID, f.FolderName, this.elementTypes, false, this.sessionID) 
                        { 
                            FullPath = f.FullPath, 
                            FolderBehaviourType = f.FolderBehaviorType,
                            Model = { ShowHidden = this.ShowHidden }
                        }));
                    this.nodes.Sort((node1, node2) => node1.Label.CompareTo(node2.Label));
                }
                else if (string.IsNullOrEmpty(this.folderID) && !ArrayUtilities.IsEmpty(this.elementTypes))
                {
                    this.nodes.AddRange(folders.Select(f => 
                        new FolderNode(
                            f.FolderID, 
                            f.FolderName, 
                            this.elementTypes, false, 
                            this.sessionID)
                        {
                            FullPath = f.FullPath,
                            FolderBehaviourType = f.FolderBehaviorType,
                            Model = { ShowHidden = this.ShowHidden }
                        }));
                    this.nodes.Sort((node1, node2) => node1.Label.CompareTo(node2.Label));
                }
                
                else if (!string.IsNullOrEmpty(this.folderID) && this.allConfigurations)
                {
                    //Populate the folder with all configurations.
                    var entities = SilverServices.CommonActionService.GetAllEntities(user, this.folderID);
                    // Only entities whose TypeName is the full name of ElementRegistration become
                    // ElementNodes, each taking the entity's name and ID; other entities in the
                    // folder are not shown.
                    if (!ArrayUtilities.IsEmpty(entities))
                    {
                        string registrationName = typeof(DecisionsFramework.ServiceLayer.Services.ConfigurationStorage.ElementRegistration).FullName;

                        foreach (var entity in entities)
                        {
                            if (entity.TypeName == registrationName)
                            {
                                this.nodes.Add(new ElementNode(entity.EntityName, entity.Id, null));
                            }
                        }
                    }
                }

                // invokes the initialized event on the UI thread
                
                SilverDispatcher.SafeSend(() => 
                    {
                        // Setting initialized and clearing initThread before raising the event
                        // means a handler that calls Initialize again gets an immediate return.
                        initialized = true;
                        initThread = null;

                        InvokeInitialized(new EventArgs());
                    }
                );
            }
            catch (Exception ex)
            {
                // Clearing initThread lets a later Initialize call start a fresh attempt, since
                // initialized is still false.
                SilverDispatcher.SafeSend(() => initThread = null);
                this.InvokeInitializeError(new SilverTreeAsyncModelErrorArgs(ex));
                return;
            }
        }
        #endregion

        /// <summary>
        /// Returns the bracketed entries when at least one of them is due, otherwise the real root
        /// folders. The root entry appears only together with a current or parent entry. With
        /// ShowRootFolderNode off and neither of the others applicable, the result is empty.
        /// </summary>
        private FolderForTree[] GetDefaultFolders()
        {
            AbstractUserContext user = String.IsNullOrEmpty(this.sessionID) ? SilverServices.Context :
                    new SessionUserContext() { SessionValue = this.sessionID };

            List<FolderForTree> folders = new List<FolderForTree>();
            // Example: root on, current on with a current folder present, and parent off gives
            // [Root Folder] with a null ID followed by [Current Folder] carrying the current
            // folder's ID.
            if (!ShowRootFolderNode || ShowCurrentFolderNode && this.CurrentFolder != null || ShowParentFolderNode && this.CurrentFolder != null && !string.IsNullOrEmpty(this.CurrentFolder.EntityFolderID))
            {
                if (ShowRootFolderNode)
                {
                    folders.Add(new FolderForTree()
                    {
                        FolderID = null,
                        FolderName = ROOT_FOLDER_NAME
                    });
                }

                if (ShowCurrentFolderNode && this.CurrentFolder != null)
                {
                    folders.Add(new FolderForTree()
                    {
                        FolderID = this.CurrentFolder.FolderID,
                        FolderName = CURRENT_FOLDER_NAME
                    });
                }

                // The parent entry needs a non-empty EntityFolderID, because that value becomes
                // its FolderID.
                if (ShowParentFolderNode && this.CurrentFolder != null && !string.IsNullOrEmpty(this.CurrentFolder.EntityFolderID))
                {

                    folders.Add(new FolderForTree()
                    {
                        FolderID = this.CurrentFolder.EntityFolderID,
                        FolderName = PARENT_FOLDER_NAME
                    });
                }
            }
            else
            {
                // Reached only when ShowRootFolderNode is on and neither the current nor the
                // parent entry applies.
                folders.AddRange(SilverServices.CommonActionService.GetRootFoldersForTree(user));
            }

            return folders.ToArray();
        }
    }
}
