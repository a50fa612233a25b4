// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): contract of the server's
// ImageService (the operations the image picker calls) and its client, which reaches the implementation
// registered with ServiceClientFactory.
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Utilities;

namespace DecisionsFramework.ServiceLayer.Services.Image
{
    public interface IImageService
    {
        ImageDocument[] GetStoredImages(AbstractUserContext userContext, string folderId);
        ImageDocument[] SearchSharedImages(AbstractUserContext userContext, string searchText);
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
    }
}
