/*
 * A tree node labelled with a folder name whose children come from a FolderTreeModel for that
 * folder's id.
 */
using NorbeTix.UI;
using DecisionsFramework.ServiceLayer.Services.Folder;
using NorbeTix.UI.Tree;



namespace Welnotec.Components.Page.FolderModel
{
    public class FolderNodeModel : SilverNodeModelBase<FolderTreeModel>
    {

        public FolderNodeModel(string folderId, string label)
            : base(new FolderTreeModel(folderId))
        {
            this.Label = label;
        }
    }
}
