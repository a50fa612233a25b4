// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): contract of the server's
// ImageService (the operations the image picker calls) and its client, which reaches the implementation
// registered with ServiceClientFactory; and the file name and bytes of an ImageInfo (the image picker embeds
// images by their bytes).
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Utilities;

namespace DecisionsFramework.ServiceLayer.Services.Image
{
    public partial class ImageInfo
    {
        public string ImageName { get; set; }

        /// <summary>
        /// The image's bytes: the raw data when the image holds it, the download of a URL image, and for a
        /// library image or document what the image service returns for it. Blocks, so not for the UI thread.
        /// </summary>
        public byte[] GetBytes()
        {
            if (RawData != null)
                return RawData;
            if (ImageType == ImageInfoType.Url)
                using (var client = new System.Net.WebClient())
                    return client.DownloadData(ImageUrl);
            return new ImageServiceClient().GetImageInfoBytes(this);
        }
    }

    public interface IImageService
    {
        ImageDocument[] GetStoredImages(AbstractUserContext userContext, string folderId);
        ImageDocument[] SearchSharedImages(AbstractUserContext userContext, string searchText);
        byte[] GetImageInfoBytes(ImageInfo imageInfo);
    }

    public class ImageServiceClient : ServiceClientBase<IImageService>
    {
        public ImageDocument[] GetStoredImages(AbstractUserContext userContext, string folderId)
        {
            return Invoke("GetStoredImages", s => s.GetStoredImages(userContext, folderId));
        }

        public ImageDocument[] SearchSharedImages(AbstractUserContext userContext, string searchText)
        {
            return Invoke("SearchSharedImages", s => s.SearchSharedImages(userContext, searchText));
        }

        public byte[] GetImageInfoBytes(ImageInfo imageInfo)
        {
            return Invoke("GetImageInfoBytes", s => s.GetImageInfoBytes(imageInfo));
        }
    }
}
