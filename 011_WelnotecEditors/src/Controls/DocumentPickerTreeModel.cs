/*
 * Lists one folder of the document picker tree by overriding three steps of
 * GenericFolderTreeModel: which subfolders to list, how to build a folder node, and which extra
 * nodes to add. The extra nodes are the folder's documents as DocumentPickerNodeModel leaves. For
 * an empty or whitespace folder id, the root folders are listed and no documents are added.
 */
using System.Linq;
using DecisionsFramework.ServiceLayer.Services.Document;
using DecisionsFramework.ServiceLayer.Services.Folder;
using NorbeTix.UI;
using NorbeTix.UI.Tree;
using Welnotec.Editors.Pickers;

namespace Welnotec.Editors.Controls
{
    /// <summary>
    /// One folder of the document picker tree: its subfolders, then its documents as leaves. An
    /// empty folder id stands for the root folders.
    /// </summary>
    public sealed class DocumentPickerTreeModel : GenericFolderTreeModel
    {
        private readonly string folderId;

        public DocumentPickerTreeModel(string folderId)
            : base(folderId)
        {
            this.folderId = folderId;
        }

        protected override Folder[] GetSubFolders(string folderId)
        {
            if (string.IsNullOrWhiteSpace(folderId))
                return SilverServices.FolderService.GetRootFolders(SilverServices.Context);
            return base.GetSubFolders(folderId);
        }

        protected override ISilverNodeModel CreateFolderNode(Folder folder, string overrideName = null)
        {
            // A non-blank overrideName replaces the folder's entity name as the label.
            return new DocumentPickerFolderNodeModel(folder.FolderID, string.IsNullOrWhiteSpace(overrideName) ? folder.EntityName : overrideName);
        }

        protected override ISilverNodeModel[] CreateAdditionalNodes()
        {
            if (string.IsNullOrWhiteSpace(folderId))
                return new ISilverNodeModel[0];
            // A null result from the service counts as no documents, and null entries are skipped.
            Document[] docs = new DocumentServiceClient().GetDocumentsByFolderId(SilverServices.Context, folderId) ?? new Document[0];
            return docs.Where(d => d != null).Select(d => (ISilverNodeModel)new DocumentPickerNodeModel(d)).ToArray();
        }
    }

    /// <summary>
    /// A document leaf of the document picker tree.
    /// </summary>
    public sealed class DocumentPickerNodeModel : SilverNodeModelBase<ISilverTreeModel>
    {
        public DocumentPickerNodeModel(Document document)
            : base(null)
        {
            this.Document = document;
            this.DocumentId = document.DocumentID;
            this.Label = document.DocumentName;
        }

        public Document Document { get; private set; }

        public string DocumentId { get; private set; }
    }
}
