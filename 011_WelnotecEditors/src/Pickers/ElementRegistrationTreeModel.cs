/*
 * Builds a folder tree for picking element registrations, in which each folder node carries the
 * same filter and subfolders come from the configuration storage service, queried with that
 * filter. A null folder becomes a root node labelled "[All Folders]". That node's nested model
 * starts at an empty folder id, which GetSubFolders turns into a root-folder query. Folders not
 * flagged ShowInTree are left out of the tree.
 */
using System.Linq;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Services.Folder;
using NorbeTix.UI;
using NorbeTix.UI.Tree;

namespace Welnotec.Editors.Pickers
{
    public sealed class ElementRegistrationTreeModel : GenericFolderTreeModel
    {
        /// <summary>
        /// Passed to every storage query and to every child node. Both constructors reject null, so
        /// a query always gets a filter.
        /// </summary>
        private BaseElementRegistrationFilter filter;
        public ElementRegistrationTreeModel(string folderId, BaseElementRegistrationFilter filter, string currentFolderId, bool showSharedFolder)
            : base (folderId, currentFolderId, showSharedFolder)
        {
            if (filter == null)
                throw new System.ArgumentNullException("filter");
            this.filter = filter;
        }

        public ElementRegistrationTreeModel(string folderId, BaseElementRegistrationFilter filter)
            : base (folderId)
        {
            if (filter == null)
                throw new System.ArgumentNullException("filter");
            this.filter = filter;
        }

        protected override ISilverNodeModel CreateFolderNode(Folder folder, string overrideName = null)
        {
            if (folder == null)
            {
                // The nested model's empty folder id makes its GetSubFolders call the root-folder
                // query. A non-blank overrideName replaces the default label.
                return new GenericFolderNodeModel<ElementRegistrationTreeModel>(System.String.IsNullOrWhiteSpace(overrideName) ? "[All Folders]" : overrideName, new ElementRegistrationTreeModel(System.String.Empty, filter));
            }
            // A non-blank overrideName wins over the folder's own EntityName.
            return new ElementRegistrationNodeModel(folder, System.String.IsNullOrWhiteSpace(overrideName) ? folder.EntityName : overrideName, filter);
        }

        protected override Folder[] GetSubFolders(string folderId)
        {
            ConfigurationStorageServiceClient client = new ConfigurationStorageServiceClient();
            Folder[] folders = null;
            // A null, empty or whitespace id means the tree's root level.
            if (System.String.IsNullOrWhiteSpace(folderId))
                folders = client.FindRootFoldersWithConfigurationsByQuery(SilverServices.Context, this.filter);
            else
                folders = client.FindSubFoldersWithConfigurationsByQuery(SilverServices.Context, folderId, this.filter);
            // A null result counts as no folders. Folders whose ShowInTree is false are hidden.
            return (folders ?? new Folder[0]).Where(f => f.ShowInTree).ToArray();
        }
    }
}
