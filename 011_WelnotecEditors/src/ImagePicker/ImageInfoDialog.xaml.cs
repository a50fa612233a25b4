/*
 * Lets the user choose an image source in a dialog: an uploaded JPEG or PNG file, a URL, a library
 * image or a library document, each on its own tab, and returns the choice as an ImageInfo. The
 * constructor preselects the tab and fields from the value passed in, and each picker is
 * initialized the first time its tab is shown. GetImageInfo builds the result from whichever tab
 * and radio button are active, unless the OK handler has stored an override. With embedding
 * checked and a choice other than the file option, OK fetches the image bytes on a background
 * thread and only then closes with a File-type result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using DecisionsFramework.ServiceLayer.Services.Image;
using Welnotec.Editors.Pickers;
using NorbeTix.UI.Tree;
using NorbeTix.UI.Dialogs;
using DecisionsFramework.SL;

namespace Welnotec.Editors.ImagePicker
{
	public partial class ImageInfoDialog : SilverChildWindow
	{
		/// <summary>
		/// The value the dialog was opened with; it may be null, and it is used to preselect the
		/// tab and to keep an unchanged library selection.
		/// </summary>
		private ImageInfo imageInfo;
		private IPickerTreeModel imagePickerModel;
		private IPickerTreeModel documentPickerModel;
		/// <summary>
		/// Set by OK when embedding; while it is non-null, GetImageInfo returns it as is, so the
		/// caller reads the embedded result after close. Cancel and each OK click clear it.
		/// </summary>
		private ImageInfo overrideImage = null;

		public ImageInfoDialog(ImageInfo imageInfo, IPickerTreeModel imagePickerModel, IPickerTreeModel documentPickerModel)
		{
			this.imageInfo = imageInfo;
			this.imagePickerModel = imagePickerModel;
			this.documentPickerModel = documentPickerModel;

			InitializeComponent();
			this.DefaultWindowSize = new Size(640, 480);

			// Intialiaze with the current imageInfo value
			if (imageInfo != null)
			{
				if (imageInfo.ImageType == ImageInfoType.File)
				{
					tabFile.IsSelected = true;
					rbFile.IsChecked = true;
					txtFileInfo.Tag = imageInfo;
					// Tag keeps the passed-in object so GetImageInfo returns it unchanged if no
					// new file is picked. The size uses #,##, so 1234 bytes shows as 1,234 and
					// zero bytes shows no digits.
					txtFileInfo.Text = string.Format("{0}-{1:#,##} bytes", imageInfo.ImageName, (imageInfo.RawData ?? new byte[0]).Length);
				}
				else if (imageInfo.ImageType == ImageInfoType.Url)
				{
					tabFile.IsSelected = true;
					rbURL.IsChecked = true;
					txtURL.Text = imageInfo.ImageUrl ?? string.Empty;
				}
				else if (imageInfo.ImageType == ImageInfoType.LibraryImage)
				{
					tabImage.IsSelected = true;
				}
				else if (imageInfo.ImageType == ImageInfoType.LibraryDocument)
				{
					tabDocument.IsSelected = true;
				}
			}

			// If the root's children load asynchronously, the empty-library check runs now when
			// they are already loaded, otherwise once they finish; a synchronous model skips the
			// check.
			if (this.imagePickerModel.RootNavigationNode.Children is ISilverTreeAsyncModel)
			{
				ISilverTreeAsyncModel asyncModel = (ISilverTreeAsyncModel)this.imagePickerModel.RootNavigationNode.Children;
				if (asyncModel.IsInitialized)
					OnImagesTreeModelInitialized(asyncModel, EventArgs.Empty);
				else
					asyncModel.Initialized += OnImagesTreeModelInitialized;
			}
		}

		// If there is no root image category, the picker is hidden and a message about
		// there being no images created yet is shown instead.
		void OnImagesTreeModelInitialized(object sender, EventArgs e)
		{
			// Unsubscribes so the handler runs only once, even when it is called from the event.
			if (sender is ISilverTreeAsyncModel)
				((ISilverTreeAsyncModel)sender).Initialized -= OnImagesTreeModelInitialized;

			var model = imagePickerModel.RootNavigationNode.Children as ISilverTreeAsyncModel;
			// A missing model or a root with no nodes counts as an empty library.
			if (model == null || model.Nodes == null || model.Nodes.Length == 0)
			{
				SilverDispatcher.Send(() =>
					{
						pickerImage.Visibility = System.Windows.Visibility.Collapsed;
						lblNoImage.Visibility = System.Windows.Visibility.Visible;
					});
			}
		}

		// don't initialize the picker until it's selected.
		private void OnSelectedTabChanged(object sender, SelectionChangedEventArgs e)
		{
			// The null checks cover calls made before the named controls are set; the Tag string
			// marks a picker as initialized, so each model is bound only once.
			if (tabImage != null && pickerImage != null && tabImage.IsSelected && pickerImage.Tag == null)
			{
				pickerImage.Initialize(imagePickerModel);
				pickerImage.Tag = "initialized";
			}
			else if (tabDocument != null && pickerDocument != null && tabDocument.IsSelected && pickerDocument.Tag == null)
			{
				pickerDocument.Initialize(documentPickerModel);
				pickerDocument.Tag = "initialized";

			}
		}

		public ImageInfo GetImageInfo()
		{
			// After an embedding OK, the fetched result wins over the current UI state.
			if (overrideImage != null)
				return overrideImage;

			// If no tab or radio button applies, this empty ImageInfo is returned.
			ImageInfo result = new ImageInfo();
			if (tabFile.IsSelected)
			{
				if (rbFile.IsChecked == true)
				{
					// Tag holds the last loaded file, or the File value passed in; with neither,
					// the empty result is kept.
					result = txtFileInfo.Tag as ImageInfo ?? result;
					// When Tag holds the passed-in value, that same object is returned.
					result.ImageType = ImageInfoType.File;
				}
				else if (rbURL.IsChecked == true)
				{
					result.ImageType = ImageInfoType.Url;
					result.ImageUrl = txtURL.Text;
				}
			}
			else if (tabImage.IsSelected)
			{
				result.ImageType = ImageInfoType.LibraryImage;
				var item = pickerImage.PickedItem;
				// No picked item gives an empty id, which the check below replaces with the
				// original id.
				result.ImageId = item == null ? string.Empty : (string)imagePickerModel.GetValueFromPickedItem(item);

				// if the user didnt alter the selection AND theikd image was originally LibraryImage, then keep the original value.
				if (string.IsNullOrWhiteSpace(result.ImageId) && imageInfo != null && imageInfo.ImageType == ImageInfoType.LibraryImage)
					result.ImageId = imageInfo.ImageId;
			}
			else if (tabDocument.IsSelected)
			{
				result.ImageType = ImageInfoType.LibraryDocument;
				var item = pickerDocument.PickedItem;
				result.DocumentId = item == null ? string.Empty : (string)documentPickerModel.GetValueFromPickedItem(item);

				// if the user didnt alter the selection AND theikd image was originally LibraryDocument, then keep the original value.
				if (string.IsNullOrWhiteSpace(result.DocumentId) && imageInfo != null && imageInfo.ImageType == ImageInfoType.LibraryDocument)
					result.DocumentId = imageInfo.DocumentId;
			}

			return result;
		}

		private void OnOKButtonClick(object sender, RoutedEventArgs e)
		{
			overrideImage = null;

			// Embedding runs unless the file option is chosen on the file tab, because a file
			// already carries its bytes; IsChecked != false also treats an undetermined radio
			// button as the file option.
			if (chkEmbed.IsChecked == true && !(tabFile.IsSelected && rbFile.IsChecked != false))
			{
				// lock down the UI
				tabs.IsEnabled = btnCancel.IsEnabled = btnOk.IsEnabled = false;
				spinner.IsSpinning = true;
				spinnerPanel.Visibility = System.Windows.Visibility.Visible;

				// assign override image first so that the parent can call getimageinfo.
				overrideImage = GetImageInfo();
				// EmbedImage runs on a separate thread and sets DialogResult itself; the dialog
				// stays open meanwhile.
				SilverDispatcher.StartSafeThread(EmbedImage);
			}
			else
			{
				DialogResult = true;
			}
		}

		private void EmbedImage()
		{
			try
			{
				var image = overrideImage;
				// A File value already holds its bytes and is left as is; any other value is
				// replaced by a File value with the fetched RawData and no ImageName.
				if (image != null && image.ImageType != ImageInfoType.File)
				{
					var bytes = image.GetBytes();
					overrideImage = new ImageInfo { ImageType = ImageInfoType.File, RawData = bytes };
				}

				SilverDispatcher.Send(() =>
					{
						DialogResult = true;
					});
			}
			finally
			{
				// Runs on success or failure, so a failed fetch re-enables the UI without setting
				// DialogResult, and overrideImage stays set until the next OK or Cancel.
				SilverDispatcher.Send(() =>
				{
					tabs.IsEnabled = btnCancel.IsEnabled = btnOk.IsEnabled = true;
					spinnerPanel.Visibility = System.Windows.Visibility.Collapsed;
					spinner.IsSpinning = false;
				});
			}
		}

		private void OnCancelButtonClick(object sender, RoutedEventArgs e)
		{
			overrideImage = null;
			DialogResult = false;
		}

		private void OnPickFileButtonClick(object sender, RoutedEventArgs e)
		{
			OpenFileDialog ofd = new OpenFileDialog();
			ofd.Multiselect = false;
			// Only JPEG and PNG files are offered.
			ofd.Filter = "JPEG image|*.jpg;*.jpeg|PNG image|*.png";
			var result = ofd.ShowDialog();

			try
			{
				if (result == true)
				{
					// The buffer is sized from the file length and filled in one read.
					var bytes = new byte[ofd.File.Length];
					using (var stream = ofd.File.OpenRead())
					{
						stream.Read(bytes, 0, bytes.Length);
					}

					var image = new ImageInfo();
					image.ImageName = ofd.File.Name;
					image.RawData = bytes;
					// The new ImageInfo replaces the Tag so GetImageInfo picks it up; its
					// ImageType is set there.
					txtFileInfo.Tag = image;
					txtFileInfo.Text = string.Format("{0}-{1:#,##} bytes", ofd.File.Name, bytes.Length);
				}
			}
			catch (Exception ex)
			{
				// The error is shown to the user and then rethrown to the caller.
				MessageDialog.Error(ex.Message);
				throw;
			}
		}
	}
}
