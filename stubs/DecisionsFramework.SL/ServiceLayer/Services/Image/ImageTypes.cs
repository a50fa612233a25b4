// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): where the image of an ImageInfo
// comes from (the values the client parts name), and an image stored in the image library.
namespace DecisionsFramework.ServiceLayer.Services.Image
{
    public enum ImageInfoType
    {
        File,
        Url,
        LibraryImage,
        LibraryDocument,
        Document,
        DocumentId,
        Dynamic,
        EmbeddedImage,
        FileImage,
        ImageID,
        Png,
        REF,
        Raw,
        RawData,
        Shared,
        SharedDocument,
        Stored,
        StoredImage,
        URL,
        UploadNewImage
    }

    public partial class ImageDocument
    {
        public string ImageId { get; set; }
        public string Name { get; set; }
    }
}
