/*
 * Loads the subfolders of one folder, or the root folders when no id is given, on a background
 * thread and exposes them as FolderNodeModel nodes. Initialize starts the thread; InitializeAsync
 * calls the folder service, builds the nodes, then sends a callback through SilverDispatcher that
 * marks the model initialized and raises Initialized, or on any exception raises InitializeError.
 * Nodes is null until a load succeeds.
 */
using System;
using System.Linq;
using System.Threading;

using NorbeTix.UI;
using NorbeTix.UI.Tree;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Services.Folder.Items;

namespace Welnotec.Components.Page.FolderModel
{
    public class FolderTreeModel : ISilverTreeAsyncModel, ISilverTreeModel
    {
        private ISilverNodeModel[] nodes;

        /// <summary>
        /// Together with initThread this makes Initialize start at most one load at a time and none
        /// after a success; both are updated only in the dispatched callbacks.
        /// </summary>
        private bool initialized = false;
        private Thread initThread = null;
        private string rootFolderId;

        public FolderTreeModel(string rootFolderId)
        {
            this.rootFolderId = rootFolderId;
        }

        #region ISilverTreeAsyncModel Members

        public void Initialize()
        {
            if (initialized) return;

            if (initThread != null) return;

            this.initThread = new Thread(this.InitializeAsync);
            this.initThread.Start();
        }

        public event EventHandler Initialized;

        public event EventHandler<SilverTreeAsyncModelErrorArgs> InitializeError;

        public bool IsInitialized { get { return this.initialized; } }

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

        #endregion

        #region ISilverTreeModel Members

        public ISilverNodeModel[] Nodes
        {
            get { return nodes; }
        }

        #endregion

        private void InitializeAsync()
        {
            try
            {
                FolderServiceClient fs = new FolderServiceClient();
                Folder[] fd = null;
                // A null or empty id asks for the root folders.
                if (String.IsNullOrEmpty(rootFolderId))
                    fd = fs.GetRootFolders(SilverServices.Context);
                else
                    fd = fs.GetSubFolders(SilverServices.Context, rootFolderId);

                // Each folder becomes a node with its own FolderTreeModel for that folder's id. A
                // null folder array, or a folder that is not an AbstractEntity, throws here and
                // ends in the error path.
                this.nodes = fd.Select(f => new FolderNodeModel(f.FolderID, (f as AbstractEntity).EntityName)).ToArray();

                Action callback = () =>
                {
                    initialized = true;
                    initThread = null;
                    this.OnInitialized();
                };

                // nodes is assigned before this send, so it is already set when Initialized fires.
                SilverDispatcher.Send(callback);
            }
            catch (Exception ex)
            {
                // The error event is raised on the UI thread. initThread is cleared, so a
                // later Initialize call tries again.
                Action errorCallback = () =>
                {
                    initThread = null;
                    this.OnInitializeError(ex);
                };

                SilverDispatcher.Send(errorCallback);
            }
        }
    }
}
