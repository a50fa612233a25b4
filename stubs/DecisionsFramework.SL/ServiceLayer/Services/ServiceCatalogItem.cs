// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): an item of the service
// catalog and the image it shows (data only, the members the client parts read).
using DecisionsFramework.ServiceLayer.Services.Image;

namespace DecisionsFramework.ServiceLayer.Services.Image
{
    /// <summary>An image stored by the server, shown beside an entity.</summary>
    public partial class ImageInfo
    {
    }
}

namespace DecisionsFramework.ServiceLayer.Services.ServiceCatalog
{
    public partial class ServiceCatalogItem
    {
        public string ServiceCatalogId { get; set; }
        public string EntityDescription { get; set; }
        public string EntityFolderID { get; set; }
        public ImageInfo ImageInfo { get; set; }
    }
}
