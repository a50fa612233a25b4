/*
 * Folder tree for the image library: each folder becomes an ImageLibraryNodeModel, and a blank
 * folder id is replaced by the image library system folder before subfolders are loaded.
 */
using DecisionsFramework.ServiceLayer.Services.Image;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer;
using Welnotec.Editors.Pickers;
using NorbeTix.UI;
using NorbeTix.UI.Tree;

namespace Welnotec.Editors.ImagePicker
{
	public class ImageLibraryTreeModel : GenericFolderTreeModel
	{
		public ImageLibraryTreeModel(string folderId)
			: base(folderId)
		{
		}

		protected override ISilverNodeModel CreateFolderNode(Folder folder, string overrideName = null)
		{
			// A non-blank overrideName replaces the folder's own name as the node label.
			return new ImageLibraryNodeModel(string.IsNullOrWhiteSpace(overrideName) ? folder.EntityName : overrideName, folder.FolderID);
		}

		protected override Folder[] GetSubFolders(string folderId)
		{
			if (string.IsNullOrWhiteSpace(folderId))
			{
				// If we don't define the folder ID, assume the image library default folder ID
				folderId = SilverServices.FolderService.GetSystemFolderID(SilverServices.Context, SystemFolder.ImageLibrary);
			}

			return base.GetSubFolders(folderId);
		}
	}
}
