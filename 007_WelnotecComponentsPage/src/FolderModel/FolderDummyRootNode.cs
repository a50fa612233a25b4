/*
 * Builds a fixed sample folder tree with no service calls: the root holds Folder A, whose children
 * are the leaves Folder A.1 to A.3, plus the leaves Folder B and Folder C.
 */
using DecisionsFramework.ServiceLayer.Services.Folder.Items;
using NorbeTix.UI.Tree;



namespace Welnotec.Components.Page.FolderModel
{
    public sealed class FolderDummyRootNode : SilverNodeModelBase<FolderDummyTree>
    {
        public FolderDummyRootNode()
            : base(new FolderDummyTree(new FolderDummyNode("Folder A"), new FolderDummyLeafNode("Folder B"), new FolderDummyLeafNode("Folder C")))
        {
        }
    }

    public sealed class FolderDummyNode : SilverNodeModelBase<FolderDummyTree>
    {
        /// <summary>
        /// The label comes from the argument, but the three children are the same for every
        /// instance.
        /// </summary>
        public FolderDummyNode(string label)
            : base(new FolderDummyTree(new FolderDummyLeafNode("Folder A.1"), new FolderDummyLeafNode("Folder A.2"), new FolderDummyLeafNode("Folder A.3")))
        {
            this.Label = label;
        }
    }

    public sealed class FolderDummyTree : ISilverTreeModel
    {
        /// <summary>
        /// Keeps the array passed in as given; Nodes returns it.
        /// </summary>
        private ISilverNodeModel[] nodes;
        public FolderDummyTree(params ISilverNodeModel[] nodes)
        {
            this.nodes = nodes;
        }
        public ISilverNodeModel[] Nodes { get { return nodes; } }
    }

    public sealed class FolderDummyLeafNode : SilverNodeModelBase<DummyTreeModel>
    {
        public FolderDummyLeafNode(string label)
            : base(new DummyTreeModel())
        {
            Label = label;
        }
    }
}
