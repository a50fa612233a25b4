/*
 * Folder node for the picker tree: its tree model is built from the root folder id, and the name
 * becomes its label.
 */
using NorbeTix.UI.Tree;

namespace Welnotec.Editors.Controls
{
    public sealed class DocumentPickerFolderNodeModel : SilverNodeModelBase<DocumentPickerTreeModel>
    {
        public DocumentPickerFolderNodeModel(string rootFolderId, string name) : base(new DocumentPickerTreeModel(rootFolderId))
        {
            this.Label = name;
        }
    }
}
