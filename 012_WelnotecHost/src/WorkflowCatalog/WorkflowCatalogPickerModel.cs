/*
 * Supplies the workflow catalog picker's tree. The picker model owns one lazily created
 * WorkflowCatalogDataLoader, and its root node wraps a WorkflowCatalogTreeModel built on that
 * loader. The tree model shows the default catalog's items as additional root nodes alongside the
 * visible catalog folders. Each folder becomes a WorkflowCatalogFolderNodeModel with its own tree
 * model for that folder id, sharing the same loader. Item lookups go only through catalogs that
 * the loader reports as visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DecisionsFramework.Design.Properties.Attributes;
using Welnotec.Controls;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.ServiceLayer.Services.ContentManagement.Data.Search;
using DecisionsFramework.ServiceLayer.Services.MetaData;
using NorbeTix.UI.Tree;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Services.ServiceCatalog;

namespace Welnotec.Host.WorkflowCatalog
{
    public class WorkflowCatalogPickerModel : BaseEntityPickerModel
    {
        /// <summary>
        /// Created on the first read of DataLoader and reused afterwards, so Refresh and every root
        /// node share it.
        /// </summary>
        private WorkflowCatalogDataLoader dataLoader;

        /// <summary>
        /// The catalog item type's default settings, which the data loader and the tree read.
        /// </summary>
        public WorkflowCatalogPickerModel()
        {
            settings = EntityPickerSettingsRegistry.GetDefault(typeof(ServiceCatalogItem).FullName);
        }

        public override bool HasSearch
        {
            get { return false; }
        }

        public override bool NotSelectableTree
        {
            get { return true; }
        }

        public override EntityPickerDataLoader DataLoader
        {
            get
            {
                if (dataLoader == null)
                    dataLoader = new WorkflowCatalogDataLoader(settings);
                return dataLoader;
            }
        }
        public override NorbeTix.UI.Tree.ISilverNodeModel RootNavigationNode
        {
            // Returns a new root node on each read, and all of them are built on the same loader.
            get { return new RootWorkflowCatalogNodeModel((WorkflowCatalogDataLoader)this.DataLoader); }
        }

        internal void Refresh()
        {
            DataLoader.Refresh();
        }
    }

    public sealed class RootWorkflowCatalogNodeModel : SilverNodeModelBase<EntityTreeModel>
    {
        public RootWorkflowCatalogNodeModel(WorkflowCatalogDataLoader dataLoader)
            : base(new WorkflowCatalogTreeModel(dataLoader))
        { }

        /// <summary>
        /// Builds its own loader from settings instead of sharing one.
        /// </summary>
        public RootWorkflowCatalogNodeModel(EntityTypeInfo[] types, string[] filterNames, EntityPickerSettings settings)
            : base(new WorkflowCatalogTreeModel(new WorkflowCatalogDataLoader(settings)))
        { }
    }

    public class WorkflowCatalogTreeModel : EntityTreeModel
    {
        WorkflowCatalogDataLoader wcDataLoader;

        /// <summary>
        /// Tree model for one catalog folder; the other constructor serves the root.
        /// </summary>
        public WorkflowCatalogTreeModel(string folderId, WorkflowCatalogDataLoader dataLoader)
            : base(folderId, dataLoader)
        {
            wcDataLoader = dataLoader;
        }

        public WorkflowCatalogTreeModel(WorkflowCatalogDataLoader dataLoader)
            : base(dataLoader)
        {
            wcDataLoader = dataLoader;
        }
        protected override IEnumerable<PickerFolder> GetRootFolders()
        {
            var rv = new List<PickerFolder>();
            foreach (var folder in wcDataLoader.GetVisibleWorkflowCatalogs())
            {
                // Each visible catalog, with the default one excluded, becomes a root folder.
                rv.Add(new PickerFolder(folder, null, false));
            }
            return rv.ToArray();
        }

        protected override ISilverNodeModel CreateFolderNode(PickerFolder pickerFolder)
        {
            // Each child folder gets a tree model of its own for that folder id, with the shared
            // loader.
            return new WorkflowCatalogFolderNodeModel(pickerFolder.Id, pickerFolder.DisplayName, wcDataLoader, pickerFolder.IsExpanded);
        }

        protected override ISilverNodeModel[] CreateAdditionalRootNodes()
        {
            var rv = new List<ISilverNodeModel>();
            // The default catalog's items become pickable nodes at the root, which is how they
            // appear without their catalog folder.
            foreach (var matchingEntity in wcDataLoader.GetDefaultCatalogItems())
            {
                rv.Add(this.CreatePickableNode(matchingEntity, false, null));
            }
            return rv.ToArray();
        }

        protected override EntityHeaderData[] GetPickableItems(string folderId)
        {
            // For example, with default catalog A and visible catalog B, a request for B returns
            // its items, while a request for A or any other id throws.
            if (wcDataLoader.IsVisibleWorkflowCatalog(folderId))
            {
                return wcDataLoader.FetchEntities(folderId);
            }
            else throw new Exception("Only workflow catalogs are allowed");
        }

        protected override bool RootNodesOverFolders
        {
            get
            {
                return true;
            }
        }
    }

    public class WorkflowCatalogFolderNodeModel : BaseFolderNodeModel<WorkflowCatalogTreeModel>
    {
        public WorkflowCatalogFolderNodeModel(string folderId, string folderName, WorkflowCatalogDataLoader dataLoader, bool expand=false)
            : base(folderName, new WorkflowCatalogTreeModel(folderId, dataLoader), expand)
        {
        }
    }
}
