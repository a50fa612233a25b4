/*
 * Picker node for one image library folder: its child folders come from an ImageLibraryTreeModel
 * rooted at the same folder, and its items are the images stored there, shown with the shared
 * image item template.
 */
using System;
using System.Linq;
using NorbeTix.UI;
using DecisionsFramework.ServiceLayer.Services.Image;
using Welnotec.Editors.Pickers;
using System.Windows;

namespace Welnotec.Editors.ImagePicker
{
	public class ImageLibraryNodeModel : GenericFolderItemsNodeModel<ImageLibraryTreeModel>, IPickerItemsCustomTemplate
	{
		private string folderId;

		public ImageLibraryNodeModel(string label, string folderId)
			: base(label, new ImageLibraryTreeModel(folderId))
		{
			// The base constructor has already built the tree model at this point; a blank id is
			// still rejected.
			if (string.IsNullOrWhiteSpace(folderId))
				throw new ArgumentNullException("folderId");

			this.folderId = folderId;
		}

		protected override PickerItem[] LoadItemsInternal()
		{
			ImageDocument[] docs = SilverServices.ImageService.GetStoredImages(SilverServices.Context, folderId);
			// A null result counts as an empty folder; each image becomes an item labeled by its
			// Name, with the ImageDocument as its data.
			if (docs == null)
				docs = new ImageDocument[0];

			PickerItem[] items = docs.Select((i) => new PickerItem(i.Name, i)).ToArray<PickerItem>();

			return items;
		}

		public DataTemplate CustomDataTemplate
		{
			get { return ImageInfoTemplates.ImageListItemTemplate; }
		}
	}
}
