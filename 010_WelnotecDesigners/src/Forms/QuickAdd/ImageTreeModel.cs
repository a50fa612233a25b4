/*
 * Loads one image folder's contents as tree nodes. Its visible subfolders come first, as
 * ImageTreeNode entries that each carry their own model for that subfolder. Its stored images
 * follow as ImageDocumentNode leaves. An empty or blank folder ID is resolved to the system Images
 * folder. Loading runs once, off-thread, and the result is reported through Initialized or
 * InitializeError via SilverDispatcher.Send.
 */
namespace Welnotec.Designers.Forms.QuickAdd
{
	using NorbeTix.UI;
	using NorbeTix.UI.Tree;
	using DecisionsFramework.ServiceLayer.Services.Folder;
	using System.Collections.Generic;
	using System;
	using DecisionsFramework.SL;
	using DecisionsFramework.ServiceLayer.Services.Image;

	public class ImageTreeModel : ISilverTreeAsyncModel
	{
		public ImageTreeModel(string imageFolderId)
		{
			this.imageFolderId = imageFolderId;
		}

		public void Initialize()
		{
			// null means not started, false means loading or failed, and true means loaded. Only
			// the first call starts a load.
			if (initialized != null)
				return;
			initialized = false;

			SilverDispatcher.StartThread(this.InitializeAsync);
		}

		public event EventHandler Initialized;
		public event EventHandler<SilverTreeAsyncModelErrorArgs> InitializeError;

		public bool IsInitialized => initialized == true;
		public ISilverNodeModel[] Nodes => IsInitialized ? nodes : null;

		#region Implementation

		void InitializeAsync()
		{
			try
			{
				if (string.IsNullOrWhiteSpace(imageFolderId))
				{
					// The resolved ID is stored back in the field, so both the subfolder query and
					// the image query below use it.
					imageFolderId = SilverServices.FolderService.GetSystemFolderID(SilverServices.Context, SystemFolder.Images);
				}

				// Create nodes for folders
				List<ISilverNodeModel> nodes = new List<ISilverNodeModel>();
				Folder[] folders = SilverServices.FolderService.GetSubFolders(SilverServices.Context, imageFolderId);
				foreach (var folder in folders)
				{
					if (folder == null || !folder.ShowInTree)
						continue;
					nodes.Add(new ImageTreeNode(folder.EntityName, folder.FolderID));
				}

				var imageService = new ImageServiceClient();
				var imageDocuments = imageService.GetStoredImages(SilverServices.Context, imageFolderId);
				foreach (var imageDocument in imageDocuments)
				{
					if (imageDocument == null)
						continue;
					nodes.Add(new ImageDocumentNode(imageDocument));
				}

				// Assigned before the flag becomes true, so Nodes stays null until the list is
				// complete.
				this.nodes = nodes.ToArray();

				// Finalize
				initialized = true;
				if (Initialized != null)
					SilverDispatcher.Send(() => Initialized(this, EventArgs.Empty));
			}
			catch (Exception e)
			{
				if (InitializeError != null)
					SilverDispatcher.Send((x) => InitializeError(this, new SilverTreeAsyncModelErrorArgs(e)), e);
			}

		}

		#endregion

		#region Members

		private string imageFolderId;
		private bool? initialized = null;
		private ISilverNodeModel[] nodes = null;

		#endregion
	}
}
