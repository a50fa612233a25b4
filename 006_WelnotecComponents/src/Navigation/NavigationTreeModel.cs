/*
 * Loads folder nodes for a tree view: either the subfolders of one folder, or the current user's
 * root folders when no folder id is given. Initialize starts the load at most once. On the UI
 * thread it hands the work to SilverDispatcher.StartThread; otherwise it runs inline. Loaded nodes
 * are kept in an observable collection, and Initialized or InitializeError is raised through
 * SilverDispatcher.Send.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using NorbeTix.UI;
using NorbeTix.UI.Tree;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Services.Data;
using System.Collections.Specialized;
using DecisionsFramework;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer;

namespace Welnotec.Components.Navigation
{
    public sealed class NavigationTreeModel
        : ISilverTreeAsyncModel
        , ISilverTreeModel
        , ISilverTreeDynamicModel
    {
        private string folderId;
        private ObservableCollection<NavigationNodeModel> nodes;
        /// <summary>
        /// Has three states: null means loading never started, false means it is in progress, and
        /// true means it finished, successfully or not.
        /// </summary>
        private bool? initialized = null;

        private NavigationTreeModel()
        {
            nodes = new ObservableCollection<NavigationNodeModel>();
            nodes.CollectionChanged += OnNodesCollectionChanged;
        }

        public NavigationTreeModel(FolderForTree folderInfo)
            : this()
        {
            if (folderInfo == null) throw new ArgumentNullException("folderInfo");
            this.folderId = folderInfo.FolderID;
            //Ok to initialize if a child node and no sub-folders
            if (!folderInfo.HasSubFolders) initialized = true;
        }

        public NavigationTreeModel(string folderId)
            : this()
        {
            // A null or whitespace id makes InitializeAsync load the user's root folders instead
            // of subfolders.
            this.folderId = folderId;
        }

        public void Initialize()
        {
            // Any set value, false included, blocks a second load; this call sets false before any
            // work starts.
            if (initialized.HasValue) return;
            else initialized = false; //Mark as to be initialized
            // Keeps the blocking service calls off the UI thread.
            if(SilverDispatcher.IsOnUIThread) SilverDispatcher.StartThread(InitializeAsync);
            else InitializeAsync();
        }
        private void InitializeAsync()
        {
            try
            {
                FolderServiceClient folderService= new FolderServiceClient();
                FolderForTree[] folderItems = null;
                if (!string.IsNullOrWhiteSpace(folderId))
                {
                    folderItems = folderService.GetSubFoldersForTree(SilverServices.Context, folderId);
                }
                else
                {
                    folderItems = folderService.GetMyRootFoldersForTree(SilverServices.Context);
                }
                // A null or empty result leaves nodes empty but still completes initialization and
                // raises Initialized.
                if (folderItems != null && folderItems.Length > 0)
                {
                    foreach (var eachItem in folderItems)
                    {
                        this.nodes.Add(new NavigationNodeModel(eachItem));
                    }
                }
                initialized = true; //to denote we finished intialization
                if (Initialized != null) SilverDispatcher.Send(delegate { Initialized.Invoke(this, EventArgs.Empty); });
            }
            catch (Exception error)
            {
                // A failure also counts as finished, so IsInitialized returns true and later
                // Initialize calls do not retry.
                initialized = true;
                if (InitializeError != null) SilverDispatcher.Send<Exception>((x) => { InitializeError.Invoke(this, new SilverTreeAsyncModelErrorArgs(x)); }, error);
            }
        }

        public event EventHandler Initialized;
        public event EventHandler<SilverTreeAsyncModelErrorArgs> InitializeError;
        /// <summary>
        /// Returns false both before Initialize is called and while loading is still running.
        /// </summary>
        public bool IsInitialized { get { return initialized ?? false; } }
        public ISilverNodeModel[] Nodes
        {
            get
            { 
                // Returns a fresh array on each call, so changing that array does not change the
                // model's nodes.
                return nodes == null ? new ISilverNodeModel[0] : nodes.ToArray();
            }
        }

        public event SilverTreeModelEventHandler NodeAdded;
        public event SilverTreeModelEventHandler NodeRemoved;

        private void OnNodesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }
        private void OnNodeAdded(int index, ISilverNodeModel node)
        {
            if (this.NodeAdded != null) this.NodeAdded(this, new SilverTreeModelEventArgs(node, index));
        }
        private void OnNodeRemoved(int index, ISilverNodeModel node)
        {
            if (this.NodeRemoved != null) this.NodeRemoved(this, new SilverTreeModelEventArgs(node, index));
        }
    }

}
