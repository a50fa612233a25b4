/*
 * Lists the element registrations in one folder as picker items: the constructor stores the
 * folder's ID and a required filter, and LoadItemsInternal queries configuration storage with
 * both, then turns the matches into sorted picker items.
 */
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Services.Folder;
using Welnotec.Editors.Pickers;
using System;
using System.Linq;
using NorbeTix.UI;

namespace Welnotec.Editors.Pickers
{
    public class ElementRegistrationNodeModel : GenericFolderItemsNodeModel<ElementRegistrationTreeModel>
    {
        private string folderId = null;
        private BaseElementRegistrationFilter filter = null;

        public ElementRegistrationNodeModel(Folder folder, string label, BaseElementRegistrationFilter filter)
            : base(label, new ElementRegistrationTreeModel(folder.FolderID, filter))
        {
            if(filter == null)
            {
                throw new ArgumentNullException("filter");
            }

            this.filter = filter;

            folderId = folder.FolderID;
        }

        protected override PickerItem[] LoadItemsInternal()
        {
            ConfigurationStorageServiceClient client = new ConfigurationStorageServiceClient();

            var values = client.FindConfigurationsInFolderByQuery(SilverServices.Context, folderId, filter);

            // A null result counts as empty and null entries are dropped; items are ordered by
            // EntityName, which is also each item's label, with the registration itself kept as
            // its value.
            var res = (values ?? new ElementRegistration[0]).Where(er => er != null).OrderBy(e => e.EntityName).Select(er => new PickerItem(er.EntityName, er)).ToArray();

            return res;
        }
    }
}
