using NorbeTix.UI.Tree;

namespace Welnotec.Editors.Pickers
{
    /// <summary>
    /// Folder node of a picker tree: a label over the tree model of its content.
    /// </summary>
    public class GenericFolderNodeModel<T> : SilverNodeModelBase<T> where T : ISilverTreeModel
    {
        public GenericFolderNodeModel(string label, T children)
            : base(children)
        {
            this.Label = label;
        }
    }
}
