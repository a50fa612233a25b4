/*
 * Property grid editor for an ImageInfo value: a label summarizes the current value, and a button
 * opens ImageInfoDialog to change it. The image and document picker models are created on first
 * use and cached, so every dialog opened from this editor shares them. ReadValue shows the value's
 * type at once, then UpdateLabel builds a fuller summary on another thread, looking up document
 * names through the folder service, and posts it back to the label.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using DecisionsFramework.ServiceLayer.Services.Image;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI;
using DecisionsFramework.SL;
using Welnotec.Editors.Pickers;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Dialogs;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.Data.ORMapper;

namespace Welnotec.Editors.ImagePicker
{
	public partial class ImageInfoEditor : LabeledEditorBase
	{
		IPickerTreeModel imagePickerModel = null;
		IPickerTreeModel documentPickerModel = null;

		public ImageInfoEditor()
		{
			InitializeComponent();
		}

		protected IPickerTreeModel ImagePickerModel
		{
			get
			{
				if (imagePickerModel == null)
					imagePickerModel = new ImageLibraryPickerModel();

				return imagePickerModel;
			}
		}

		protected IPickerTreeModel DocumentPickerModel
		{
			get
			{
				if (documentPickerModel == null)
				{
					var context = this.GetProvidedStuff<ISilverContext>();
					// Documents are browsed from the designer's folder when the context provides
					// one, otherwise with an empty folder id.
					documentPickerModel = new DocumentPickerModel(context == null || context.DesignerInformation == null ? string.Empty : context.DesignerInformation.FolderId);
				}

				return documentPickerModel;
			}
		}

		void OnButtonClick(object sender, RoutedEventArgs e)
		{
			var dialog = new ImageInfoDialog(GetValue<ImageInfo>(), ImagePickerModel, DocumentPickerModel);
			// Show returns before the user answers, so the value is written in the Closed handler,
			// and only when DialogResult is true.
			dialog.Show();
			dialog.Closed += (s, a) =>
			{
				if (dialog.DialogResult == true)
				{
					SetValue(dialog.GetImageInfo());
				}
			};
		}

		public override void Initialize(DecisionsFramework.Design.Properties.IContextProvider provider, PropertyNodeInformation context)
		{
			base.Initialize(provider, context);
		}

		public override void ReadValue()
		{
			base.ReadValue();

			var image = GetValue() as ImageInfo;
			if (image == null)
				label.Text = "n/a";
			else
			{
				label.Text = image.ImageType.ToString();
				// The ImageType text stays on the label until the worker thread replaces it.
				SilverDispatcher.StartThread<ImageInfo>(UpdateLabel, image);
			}
		}

		private void UpdateLabel(ImageInfo image)
		{
			string labelValue = string.Empty;

			var img = image;
			if (img != null)
			{
				if (img.ImageType == ImageInfoType.File && img.RawData != null && img.RawData.Length > 0)
					labelValue = string.Format("file:{0}-{1:#,##} bytes", img.ImageName, (img.RawData ?? new byte[0]).Length);
				else if (img.ImageType == ImageInfoType.Url && !string.IsNullOrEmpty(img.ImageUrl))
					labelValue = string.Format("url: {0}", img.ImageUrl);
				else if (img.ImageType == ImageInfoType.LibraryDocument && !string.IsNullOrEmpty(img.DocumentId))
				{
					string myDocId = img.DocumentId;
					string myDocName = string.Empty;
					if (! string.IsNullOrWhiteSpace(myDocId))
					{
						EntityHeaderData entry = null;
						try
						{
							// A failed lookup is treated like a missing entity, which gives an
							// empty name and a label of "document: " that is not replaced by n/a.
							entry = SilverServices.FolderService.GetEntityByID(SilverServices.Context, myDocId);
						}
						catch
						{
							entry = null;
						}
						myDocName =entry == null ? string.Empty: entry.EntityName;
					}


					labelValue = string.Format("document: {0}", myDocName);
				}
				else if (img.ImageType == ImageInfoType.LibraryImage && !string.IsNullOrEmpty(img.ImageId))
				{
					string myImageId = img.ImageId ?? string.Empty;
					// Image ids look like id|name, and the label shows the part after the first
					// pipe: abc|logo.png gives image: logo.png, while an id without a pipe gives
					// an empty name.
					string imageName = myImageId.Contains("|") ? myImageId.Substring(myImageId.IndexOf('|') + 1) : string.Empty;
					labelValue = string.Format("image: {0}", imageName);
				}
			}

			// No matching case, or a case whose data is empty, falls back to n/a.
			if (string.IsNullOrEmpty(labelValue))
				labelValue = "n/a";

			SilverDispatcher.Send((x) =>
			{
				label.Text = x ?? string.Empty;
			}, labelValue);
		}
	}
}
