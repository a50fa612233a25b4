/*
 * Defines the tree item models for knowledge-base folders and nodes, and a tree that starts from a
 * folder root with no ID.
 */
using NorbeTix.UI.Controls.Timber;
using NorbeTix.UI.Tree;

namespace Welnotec.Components.Page.KnowledgeBase
{
    public class KnowledgeBaseTree : SilverTree {
        public KnowledgeBaseTree()
        {
            // The root folder has a null ID and a null label, and its model is built from that
            // null ID.
            this.RootModelNode = new KnowledgeBaseFolder(null, null);
            this.ExpandAll();
        }
    }

    public class KnowledgeBaseNode : SilverNodeModelBase<DummyTreeModel> {
        private readonly string KnowledgeBaseFolderId;

        public string KnowledgeBaseFolderID { get { return KnowledgeBaseFolderId; } }
        public KnowledgeBaseNode(string name, string id)
            : base(new DummyTreeModel())
        {
            this.Label = name;
            this.KnowledgeBaseFolderId = id;
        }
    }

    public class KnowledgeBaseFolder : SilverNodeModelBase<KnowledgeBaseFolderModel>
    {
        private string folderId;

        public string FolderID { get { return folderId; } set { folderId = value; } }
        /// <summary>
        /// The ID goes both to the model, which receives it at construction, and to FolderID, whose
        /// setter changes only this object's field.
        /// </summary>
        public KnowledgeBaseFolder(string folderID, string label)
            : base(new KnowledgeBaseFolderModel(folderID))
        {
            this.Label = label;
            this.FolderID = folderID;
        }
    }
}
