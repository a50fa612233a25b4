using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using DecisionsFramework.ServiceLayer.Services.Image;
using NorbeTix.UI.Logging;

namespace NorbeTix.UI
{
	/// <summary>
	/// Shows the picture an ImageInfo describes in an Image: its raw bytes when it carries them,
	/// else the picture at its URL. The nearest ISilverImageContainer above the Image hears whether
	/// the picture loaded, failed to load, or was not there.
	/// </summary>
	public static class ImageExtenders
	{
		private static readonly DecisionsFramework.Log log = SilverLog.CreateLog("ImageExtenders");

		public static void SetSource(this Image image, ImageInfo imageInfo)
		{
			if (image == null)
				return;
			image.Source = null;
			ISilverImageContainer container = FindContainer(image);

			if (imageInfo == null)
			{
				if (container != null)
					container.ImageNotFound();
				return;
			}

			try
			{
				if (imageInfo.RawData != null && imageInfo.RawData.Length > 0)
				{
					BitmapImage bitmap = new BitmapImage();
					bitmap.BeginInit();
					bitmap.CacheOption = BitmapCacheOption.OnLoad;
					bitmap.StreamSource = new MemoryStream(imageInfo.RawData);
					bitmap.EndInit();
					image.Source = bitmap;
					if (container != null)
						container.ImageLoaded();
				}
				else if (!string.IsNullOrEmpty(imageInfo.ImageUrl))
				{
					BitmapImage bitmap = new BitmapImage(new Uri(imageInfo.ImageUrl, UriKind.RelativeOrAbsolute));
					if (container != null)
					{
						bitmap.DownloadCompleted += (s, e) => container.ImageLoaded();
						bitmap.DownloadFailed += (s, e) => container.ErrorLoadingImage();
						bitmap.DecodeFailed += (s, e) => container.ErrorLoadingImage();
						if (!bitmap.IsDownloading)
							container.ImageLoaded();
					}
					image.Source = bitmap;
				}
				else if (!string.IsNullOrEmpty(imageInfo.ImageId) || !string.IsNullOrEmpty(imageInfo.DocumentId))
					SetSourceFromLibrary(image, imageInfo);
				else if (container != null)
					container.ImageNotFound();
			}
			catch (Exception ex)
			{
				log.LogError(null, ex, "Image could not be loaded: {0}", ex.Message);
				if (container != null)
					container.ErrorLoadingImage();
			}
		}

		/// <summary>
		/// Shows the image stored in the image library under imageId (its bytes are fetched off the
		/// UI thread); an empty id shows none.
		/// </summary>
		public static void SetSourceFromStoredImage(this Image image, string imageId)
		{
			if (image == null)
				return;
			if (string.IsNullOrEmpty(imageId))
			{
				image.SetSource(null);
				return;
			}
			SetSourceFromLibrary(image, new ImageInfo { ImageId = imageId, ImageType = ImageInfoType.LibraryImage });
		}

		/// <summary>A library image or document: its bytes are fetched off the UI thread.</summary>
		private static void SetSourceFromLibrary(Image image, ImageInfo stored)
		{
			DecisionsFramework.SL.SilverDispatcher.StartThread(() =>
			{
				byte[] bytes = null;
				try
				{
					bytes = stored.GetBytes();
				}
				catch (Exception ex)
				{
					log.LogError(null, ex, "Stored image {0} could not be loaded: {1}", stored.ImageId ?? stored.DocumentId, ex.Message);
				}
				DecisionsFramework.SL.SilverDispatcher.Send(() => image.SetSource(bytes == null ? null : new ImageInfo { RawData = bytes }));
			});
		}

		private static ISilverImageContainer FindContainer(FrameworkElement element)
		{
			for (DependencyObject current = element; current != null; current = (current as FrameworkElement) != null ? ((FrameworkElement)current).Parent : null)
			{
				ISilverImageContainer container = current as ISilverImageContainer;
				if (container != null)
					return container;
			}
			return null;
		}
	}
}
