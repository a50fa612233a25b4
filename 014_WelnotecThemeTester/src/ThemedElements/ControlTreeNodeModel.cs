/*
 * Marks a tree node as a control grouping brushes under a category.
 */
namespace Welnotec.ThemeTester.ThemedElements
{
    public class ControlTreeNodeModel : FolderTreeNodeModel
    {
        public ControlTreeNodeModel(string label)
            : base(label)
        {
        }
    }
}
