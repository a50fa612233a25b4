/*
 * Root node of the navigation tree, built from a folder ID string that defaults to empty and is
 * also shown as the node's label.
 */
using NorbeTix.UI.Tree;

namespace Welnotec.Components.Navigation
{
  public sealed class NavigationRootNodeModel : SilverNodeModelBase<NavigationTreeModel>
  {
    public NavigationRootNodeModel (string folderId = "")
      : base (new NavigationTreeModel (folderId))
    {
      this.folderId = folderId;
      Label = this.folderId ?? string.Empty;
    }

    internal string FolderId => folderId;
    private string folderId;
  }
}
