using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.SL;
using NorbeTix.UI;
using NorbeTix.UI.Tree;

namespace Welnotec.Editors.Pickers
{
    /// <summary>
    /// Folder level of a picker tree, loaded off the UI thread on Initialize: one node per
    /// subfolder (CreateFolderNode) followed by the nodes of CreateAdditionalNodes. The root level
    /// made with a current folder and/or the shared folder starts with those folders' nodes.
    /// </summary>
    public abstract class GenericFolderTreeModel : ISilverTreeAsyncModel
    {
        private readonly string folderId;
        private readonly string currentFolderId;
        private readonly bool showSharedFolder;
        private ISilverNodeModel[] nodes;
        private bool? initialized;

        protected GenericFolderTreeModel(string folderId)
        {
            this.folderId = folderId;
        }

        protected GenericFolderTreeModel(string folderId, string currentFolderId, bool showSharedFolder)
            : this(folderId)
        {
            this.currentFolderId = currentFolderId;
            this.showSharedFolder = showSharedFolder;
        }

        public event EventHandler Initialized;
        public event EventHandler<SilverTreeAsyncModelErrorArgs> InitializeError;

        public bool IsInitialized
        {
            get { return initialized ?? false; }
        }

        public ISilverNodeModel[] Nodes
        {
            get { return (IsInitialized ? nodes : null) ?? new ISilverNodeModel[0]; }
        }

        /// <summary>
        /// Only the first call loads; later calls do nothing.
        /// </summary>
        public void Initialize()
        {
            if (initialized != null)
                return;
            initialized = false;
            new Thread(Load).Start();
        }

        private void Load()
        {
            try
            {
                List<ISilverNodeModel> result = new List<ISilverNodeModel>();
                if (!string.IsNullOrWhiteSpace(currentFolderId))
                    AddFolderNode(result, SilverServices.FolderService.GetByID(SilverServices.Context, currentFolderId), "[Current Folder]");
                if (showSharedFolder)
                    AddFolderNode(result, SilverServices.FolderService.GetByID(SilverServices.Context, SilverServices.FolderService.GetSystemFolderID(SilverServices.Context, SystemFolder.Shared)), null);

                foreach (Folder folder in GetSubFolders(folderId) ?? new Folder[0])
                    AddFolderNode(result, folder, null);
                result.AddRange(CreateAdditionalNodes() ?? new ISilverNodeModel[0]);

                nodes = result.ToArray();
                initialized = true;
                SilverDispatcher.Send(() => { if (Initialized != null) Initialized(this, EventArgs.Empty); });
            }
            catch (Exception ex)
            {
                // A failed load may be started again by the next Initialize.
                initialized = null;
                SilverDispatcher.Send(() => { if (InitializeError != null) InitializeError(this, new SilverTreeAsyncModelErrorArgs(ex)); });
            }
        }

        private void AddFolderNode(List<ISilverNodeModel> result, Folder folder, string overrideName)
        {
            if (folder == null)
                return;
            ISilverNodeModel node = CreateFolderNode(folder, overrideName);
            if (node != null)
                result.Add(node);
        }

        /// <summary>
        /// The subfolders of the folder; by default those the folder service lists.
        /// </summary>
        protected virtual Folder[] GetSubFolders(string folderId)
        {
            return SilverServices.FolderService.GetSubFolders(SilverServices.Context, folderId);
        }

        protected abstract ISilverNodeModel CreateFolderNode(Folder folder, string overrideName = null);

        /// <summary>
        /// Nodes shown after the folders, such as the items of this folder; none by default.
        /// </summary>
        protected virtual ISilverNodeModel[] CreateAdditionalNodes()
        {
            return new ISilverNodeModel[0];
        }
    }
}
