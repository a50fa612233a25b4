/*
 * Shows the subfolders of one folder as tree nodes, loading them on a background thread.
 * Initialize starts a worker thread that runs InitializeAsync. That method fills the shared node
 * list through GetItemsFromFolder, then goes through SilverDispatcher.Send to set initialized,
 * clear initThread and raise Initialized. A second Initialize call while a load is running does
 * nothing, and once loaded it only raises Initialized again. The folder id "FAV" loads the user's
 * favorites filed under the components folder instead.
 */
using System;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.SL;
using NorbeTix.UI;
using NorbeTix.UI.Tree;
using System.Threading;
using System.Collections.Generic;
using System.Linq;

namespace Welnotec.Components.Page.KnowledgeBase
{
    public class KnowledgeBaseFolderModel : ISilverTreeAsyncModel, ISilverTreeDynamicModel
    {
        #region Fields/Attributes
        /// <summary>
        /// Folder whose children become nodes; a null or empty value falls back to
        /// COMPONENTS_FOLDER_ID, and "FAV" selects favorites.
        /// </summary>
        private string rootFolderId;
        public const string COMPONENTS_FOLDER_ID = "SYSTEM/KNOWLEDGE BASE";
        public const string KB_FOLDER_BEHAVIOR = "DecisionsFramework.ServiceLayer.Services.KnowledgeBase.KnowledgeBaseFolderBehavior";

        /// <summary>
        /// Written by the worker thread; Nodes hands out a ToArray copy, so a caller's array does
        /// not change when later loads append.
        /// </summary>
        private List<ISilverNodeModel> nodes = new List<ISilverNodeModel>();
        private bool initialized = false;
        #endregion
        
        #region Constructors
        public KnowledgeBaseFolderModel(string rootFolderID)
        {
            this.rootFolderId = rootFolderID;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Non-null while a load is running, which blocks a second thread from starting; it is
        /// cleared through the dispatcher after both success and failure.
        /// </summary>
        private Thread initThread = null;
        public void Initialize() 
        {
            // When already loaded, Initialized is raised again at once on the caller's thread, so
            // late subscribers are told without reloading.
            if (this.initialized)
                this.OnInitialized();
            else if(this.initThread == null) 
            {
                this.initThread = new Thread(() => {
                    // Passes false, so no NodeAdded events are raised for this load; listeners
                    // learn of the nodes only through Initialized.
                    this.InitializeAsync(false); 
                });

                this.initThread.Start();
            }
        }
        #endregion

        #region ISilverTreeModel<KnowledgeBaseFolder> Members
        
        public event EventHandler<SilverTreeAsyncModelErrorArgs> InitializeError;
        public event EventHandler Initialized;
        private void OnInitialized() 
        {
            if (Initialized != null)
                Initialized(this, EventArgs.Empty);
        }
        private void OnInitializeError(Exception ex) 
        {
            if (InitializeError != null)
                InitializeError(this, new SilverTreeAsyncModelErrorArgs(ex));
        }

        public bool IsInitialized
        {
            get { return initialized; }
        }

        public ISilverNodeModel[] Nodes
        {
            get { return nodes.ToArray(); }
        }

        private void InitializeAsync(Boolean invokeNodeAdded)
        {
            try
            {
                if (string.IsNullOrEmpty(rootFolderId))
                {
                    GetItemsFromFolder(COMPONENTS_FOLDER_ID);
                }
                else
                {
                    GetItemsFromFolder(rootFolderId);
                }

                // If requested, invoke the event
                if (invokeNodeAdded)
                    nodes.ForEach(n => InvokeNodeAdded(new SilverTreeModelEventArgs(n, nodes.IndexOf(n))));

                // The flag, the thread reset and the Initialized event all go through
                // SilverDispatcher.Send, so handlers run in the dispatcher's context and not on
                // the worker.
                SilverDispatcher.Send(() => {
                    initialized = true;
                    initThread = null;
                    OnInitialized();
                });
            }
            catch (Exception ex) 
            {
                // On failure initThread is cleared, so a later Initialize call can start a new load;
                // the error event is raised on the worker thread.
                SilverDispatcher.Send(() => {
                    initThread = null;
                });
                OnInitializeError(ex);
            }
        }
        /// <summary>
        /// Appends to nodes without clearing it first.
        /// </summary>
        private void GetItemsFromFolder(string folderID) 
        {
            if (folderID == "FAV") 
            {
                // Only favorites whose EntityFolderID equals COMPONENTS_FOLDER_ID are kept; each
                // one becomes a node named by its EntityName.
                var favs = SilverServices.FolderService.GetMyFavorites(SilverServices.Context).Where(f => f.EntityFolderID == COMPONENTS_FOLDER_ID);

                this.nodes.AddRange(favs.Select(f => new KnowledgeBaseFolder(f.FolderID, f.EntityName)).ToArray());
            }
            else 
            {
                Folder[] subFolders = SilverServices.FolderService.GetSubFolders(SilverServices.Context, folderID);
                this.nodes.AddRange(subFolders.Select(f => new KnowledgeBaseFolder(f.FolderID, f.EntityName)).ToArray());
            }
        }
        #endregion

        #region ISilverTreeDynamicModel Members

        #region Events

        /// <summary>
        /// Raised only from InitializeAsync when its flag is true, once per node with that node's
        /// position in the list.
        /// </summary>
        public event SilverTreeModelEventHandler NodeAdded;
        private void InvokeNodeAdded(SilverTreeModelEventArgs args) 
        {
            if (this.NodeAdded != null)
                this.NodeAdded(this, args);
        }

        public event SilverTreeModelEventHandler NodeRemoved;
        private void InvokeNodeRemoved(SilverTreeModelEventArgs args) 
        {
            if (this.NodeRemoved != null)
                this.NodeRemoved(this, args);
        }
        #endregion

        #endregion
    }
}
