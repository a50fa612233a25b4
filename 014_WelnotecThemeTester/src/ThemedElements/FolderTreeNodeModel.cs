namespace Welnotec.ThemeTester.ThemedElements
{
    /// <summary>
    /// A node of the theme editor's tree that holds other nodes (the root, categories and controls).
    /// </summary>
    public class FolderTreeNodeModel : ClassicTreeNodeModel
    {
        public FolderTreeNodeModel(string label)
            : base(label)
        {
        }
    }
}
