/*
 * Loads the folders directly beneath one folder, or the root folders when the folder ID is empty
 * or blank, as nodes for an asynchronous tree. Initialize starts the load once on a thread started
 * through SilverDispatcher.StartThread. The loader fills the node array, marks the model
 * initialized and raises Initialized through SilverDispatcher.Send, or raises InitializeError if
 * anything throws. Nodes returns null until loading has succeeded.
 */
namespace Welnotec.Designers.Forms.QuickAdd
{
    using DecisionsFramework.SL;
    using NorbeTix.UI;
    using NorbeTix.UI.Tree;
    using DecisionsFramework.ServiceLayer.Services.Folder;
    using System;
    using System.Collections.Generic;

    public class FolderTreeModel : ISilverTreeAsyncModel
    {
        public FolderTreeModel(string folderId)
        {
            this.folderId = folderId;
        }

        public void Initialize()
        {
            // The nullable flag has three states: null means never started, false means loading or
            // failed, and true means loaded. Only the null state starts a load, so every later
            // call returns here, including after a failure.
            if(initialized != null)
                return;
            initialized = false;

            SilverDispatcher.StartThread(InitializeAsync);
        }
        public event EventHandler Initialized;
        public event EventHandler<SilverTreeAsyncModelErrorArgs> InitializeError;

        /// <summary>
        /// GetValueOrDefault maps both null and false to false.
        /// </summary>
        public bool IsInitialized => initialized.GetValueOrDefault();

        public ISilverNodeModel[] Nodes => IsInitialized ? nodes : null;

        #region Implementation

        void InitializeAsync()
        {
            try
            {
                Folder[] folders = null;

                // Get folders
                if (string.IsNullOrWhiteSpace(folderId))
                {
                    folders = SilverServices.FolderService.GetRootFolders(SilverServices.Context);
                }
                else
                {
                    folders = SilverServices.FolderService.GetSubFolders(SilverServices.Context, folderId);
                }

                // Create nodes for folders
                List<ISilverNodeModel> nodes = new List<ISilverNodeModel>();
                // A null folder array throws here and is reported through InitializeError.
                foreach (var folder in folders)
                {
                    if (folder == null || !folder.ShowInTree == true)
                        continue;
                    nodes.Add(new FolderTreeNode(folder));
                }
                // Nodes is assigned before the flag turns true, so the Nodes property never
                // exposes a half-built list.
                this.nodes = nodes.ToArray();

                // Finalize
                initialized = true;
                if (Initialized != null)
                    SilverDispatcher.Send(() => Initialized.Invoke(this, EventArgs.Empty));
            }
            catch (Exception e) 
            {
                if (InitializeError != null)
                    SilverDispatcher.Send((x) => InitializeError.Invoke(this, new SilverTreeAsyncModelErrorArgs(e)), e);
            }
        }

        #endregion

        #region Members

        private string folderId;
        private bool? initialized = null;
        private ISilverNodeModel[] nodes = null;

        #endregion
    }
}
