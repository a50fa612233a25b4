/*
 * Wraps one folder from the folder tree as a node in the navigation tree, shows the folder name as
 * the node's label and exposes the folder ID that navigation later opens.
 */
using System;
using DecisionsFramework.ServiceLayer.Services.Folder;
using NorbeTix.UI.Tree;

namespace Welnotec.Components.Navigation
{
  public sealed class NavigationNodeModel : SilverNodeModelBase<NavigationTreeModel>
  {
    public NavigationNodeModel (FolderForTree folderInfo) : base (new NavigationTreeModel (folderInfo))
    {
      if ( folderInfo == null )
        throw new ArgumentNullException (nameof (folderInfo));
      this.folderInfo = folderInfo;
      Label = this.folderInfo.FolderName;
    }

    internal string FolderId => folderInfo.FolderID;
    private FolderForTree folderInfo = null;
  }
}
