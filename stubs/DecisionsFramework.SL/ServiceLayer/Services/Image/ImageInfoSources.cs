// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): where an ImageInfo's picture
// is found besides its raw bytes (a URL, a stored image id, a document id), as the client parts set them.
namespace DecisionsFramework.ServiceLayer.Services.Image
{
    public partial class ImageInfo
    {
        public string ImageUrl { get; set; }
        public string ImageId { get; set; }
        public string DocumentId { get; set; }
    }
}
