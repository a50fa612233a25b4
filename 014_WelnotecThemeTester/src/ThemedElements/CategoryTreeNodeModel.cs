/*
 * Marks a tree node as a brush category, separate from control nodes.
 */
namespace Welnotec.ThemeTester.ThemedElements
{
    public class CategoryTreeNodeModel : FolderTreeNodeModel
    {
        public CategoryTreeNodeModel(string label)
            : base(label)
        {
        }
    }
}
