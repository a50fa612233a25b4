/*
 * Picker model for choosing a document from the folder tree, storing the document's id as the
 * property value. RootNavigationNode opens a DocumentFolderItemsNodeModel for the starting folder.
 * That node's DocumentFolderTreeModel lists subfolders as further DocumentFolderItemsNodeModel
 * nodes, so the tree nests one level per folder. Each folder node loads its documents as
 * PickerItems whose Data is the Document. GetValueFromPickedItem later reads the id from that
 * Document, and GetLabelFromValue turns a stored id back into a name through the document service.
 */
using System.Linq;
using DecisionsFramework.ServiceLayer.Services.Document;
using NorbeTix.UI;
using NorbeTix.UI.Tree;

namespace Welnotec.Editors.Pickers
{
    /// <summary>
    /// Picker model over the documents of the folder tree, starting at the given folder (the root
    /// folders when it is empty). The value of a picked document is its id.
    /// </summary>
    public class DocumentPickerModel : IPickerTreeModel, IPickerSearchModel
    {
        private readonly string folderId;
        private ISilverNodeModel root;

        public DocumentPickerModel(string folderId)
        {
            // Null is kept as the empty string, so the checks below only need to test for blank.
            this.folderId = folderId ?? string.Empty;
        }

        public ISilverNodeModel RootNavigationNode
        {
            // Built on first use and cached, so every read returns the same root with its loaded
            // state.
            get { return root ?? (root = new DocumentFolderItemsNodeModel(string.Empty, folderId)); }
        }

        public IPickerSearchModel SearchModel
        {
            get { return this; }
        }

        public string GetLabelFromValue(object propertyValue)
        {
            string id = propertyValue as string;
            // A blank value has no label at all, rather than a failed lookup.
            if (string.IsNullOrWhiteSpace(id))
                return null;
            Document doc = new DocumentServiceClient().GetByID(SilverServices.Context, id);
            // A non-blank id the service cannot resolve shows "[not found]" instead of an empty
            // label.
            return doc == null ? "[not found]" : doc.DocumentName;
        }

        public object GetValueFromPickedItem(PickerItem item)
        {
            Document doc = item == null ? null : item.Data as Document;
            // Only items whose Data is a Document give a value; any other item yields null.
            return doc == null ? null : doc.DocumentID;
        }

        /// <summary>
        /// Documents of the starting folder whose name holds the text, ignoring case.
        /// </summary>
        PickerItem[] IPickerTreeModel.Search(string searchText)
        {
            // With no starting folder nothing is searched, since the root level holds only
            // folders.
            if (string.IsNullOrWhiteSpace(folderId))
                return new PickerItem[0];
            Document[] docs = new DocumentServiceClient().GetDocumentsByFolderId(SilverServices.Context, folderId) ?? new Document[0];
            string text = (searchText ?? string.Empty).ToLowerInvariant();
            // Only the starting folder's own documents are searched, not its subfolders. For
            // example, "Rep" becomes "rep" and matches "Q1 Report". Empty text matches every
            // document.
            return docs.Where(d => d != null && (d.DocumentName ?? string.Empty).ToLowerInvariant().Contains(text))
                       .Select(d => new PickerItem(d.DocumentName, d)).ToArray();
        }

        public ISilverNodeModel[] Search(string filter)
        {
            return new ISilverNodeModel[0];
        }
    }

    /// <summary>
    /// Folder of the document picker whose documents are its picker items.
    /// </summary>
    public sealed class DocumentFolderItemsNodeModel : GenericFolderItemsNodeModel<DocumentFolderTreeModel>
    {
        private readonly string folderId;

        public DocumentFolderItemsNodeModel(string label, string folderId)
            : base(label, new DocumentFolderTreeModel(folderId))
        {
            this.folderId = folderId;
        }

        protected override PickerItem[] LoadItemsInternal()
        {
            // The blank-id root node lists folders but no documents.
            if (string.IsNullOrWhiteSpace(folderId))
                return new PickerItem[0];
            Document[] docs = new DocumentServiceClient().GetDocumentsByFolderId(SilverServices.Context, folderId) ?? new Document[0];
            return docs.Where(d => d != null).Select(d => new PickerItem(d.DocumentName, d)).ToArray();
        }
    }

    /// <summary>
    /// Subfolders of one folder of the document picker, each listing its documents as items.
    /// </summary>
    public sealed class DocumentFolderTreeModel : GenericFolderTreeModel
    {
        public DocumentFolderTreeModel(string folderId)
            : base(folderId)
        {
        }

        protected override DecisionsFramework.ServiceLayer.Services.Folder.Folder[] GetSubFolders(string folderId)
        {
            // A blank id stands for the top level, which lists the service's root folders.
            if (string.IsNullOrWhiteSpace(folderId))
                return SilverServices.FolderService.GetRootFolders(SilverServices.Context);
            return base.GetSubFolders(folderId);
        }

        protected override ISilverNodeModel CreateFolderNode(DecisionsFramework.ServiceLayer.Services.Folder.Folder folder, string overrideName = null)
        {
            // The override name, such as "[Current Folder]", replaces the folder's own name when
            // given.
            return new DocumentFolderItemsNodeModel(string.IsNullOrWhiteSpace(overrideName) ? folder.EntityName : overrideName, folder.FolderID);
        }
    }
}
