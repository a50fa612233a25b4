/*
 * Picker model for library images: browsing starts at a folder node with an empty folder id, which
 * the tree model resolves to the image library system folder, and tree search queries shared
 * images. The picked value is the image document's ImageId, and labels show the name part of that
 * id.
 */
using DecisionsFramework.ServiceLayer.Services.Image;
using Welnotec.Editors.Pickers;
using System.Linq;
using NorbeTix.UI.Tree;
using NorbeTix.UI;
using System;

namespace Welnotec.Editors.ImagePicker
{
	public class ImageLibraryPickerModel : IPickerSearchModel, IPickerTreeModel
	{
		private ISilverNodeModel root;

		public ISilverNodeModel RootNavigationNode
		{
			get
			{
				// The root node is built on first access and then reused.
				return root ?? (root = new GenericFolderNodeModel<ImageLibraryTreeModel>("", new ImageLibraryTreeModel(string.Empty)));
			}
		}

		public IPickerSearchModel SearchModel
		{
			get { return this; }
		}

		public string GetLabelFromValue(object propertyValue)
		{
			try
			{
				var text = propertyValue as string;
				if (string.IsNullOrWhiteSpace(text))
					return null;

				if (! text.Contains("|"))
					return text;

				// For example, a1|logo.png gives logo.png; text without a pipe is returned whole,
				// and blank text gives null.
				return text.Substring(text.IndexOf('|') + 1);
			}
			catch
			{
				// Note, this model is looking for an "Id" which is actually in the format "guid|name.ext"
				return "[error]";
			}
		}

		public object GetValueFromPickedItem(PickerItem item)
		{
			// Items whose data is not an ImageDocument yield null.
			ImageDocument doc = item.Data as ImageDocument;
			if (doc == null)
				return null;

			return doc.ImageId;
		}

		PickerItem[] IPickerTreeModel.Search(string searchText)
		{
			ImageDocument[] docs = SilverServices.ImageService.SearchSharedImages(SilverServices.Context, searchText);
			if (docs != null)
			{
				return docs.Select((i) => new PickerItem(i.Name, i)).ToArray<PickerItem>();
			}

			return new PickerItem[0];
		}

		public ISilverNodeModel[] Search(string filter)
		{
			return new ISilverNodeModel[0];
		}
	}
}
