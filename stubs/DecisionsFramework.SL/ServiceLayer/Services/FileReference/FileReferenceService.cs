// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): a file kept on the server by
// reference, and the server's FileReferenceService (called operations only), whose client reaches the
// implementation registered with ServiceClientFactory. The file upload and download components move large files
// through it in chunks.
using System;
using DecisionsFramework.Data.DataTypes;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Utilities;

namespace DecisionsFramework.ServiceLayer.Services.FileReference
{
    public partial class FileReference
    {
        public string Id { get; set; }
        public string FileName { get; set; }
        /// <summary>Length of the file's contents in bytes.</summary>
        public int Size { get; set; }
    }

    public interface IFileReferenceService
    {
        FileReference StartUpload(AbstractUserContext userContext, string fileName, int size, DateTime createdDate);

        void UploadChunk(AbstractUserContext userContext, string fileReferenceId, byte[] chunk);

        void FinishUpload(AbstractUserContext userContext, string fileReferenceId);

        FileData GetData(AbstractUserContext userContext, FileReference fileReference, int offset, int count);

        string GetDirectDownloadURL(AbstractUserContext userContext, string fileReferenceId);
    }

    public class FileReferenceServiceClient : ServiceClientBase<IFileReferenceService>
    {
        public FileReference StartUpload(AbstractUserContext userContext, string fileName, int size, DateTime createdDate)
        {
            return Invoke("StartUpload", service => service.StartUpload(userContext, fileName, size, createdDate));
        }

        public void UploadChunk(AbstractUserContext userContext, string fileReferenceId, byte[] chunk)
        {
            Invoke("UploadChunk", service => service.UploadChunk(userContext, fileReferenceId, chunk));
        }

        public void FinishUpload(AbstractUserContext userContext, string fileReferenceId)
        {
            Invoke("FinishUpload", service => service.FinishUpload(userContext, fileReferenceId));
        }

        public FileData GetData(AbstractUserContext userContext, FileReference fileReference, int offset, int count)
        {
            return Invoke("GetData", service => service.GetData(userContext, fileReference, offset, count));
        }

        public string GetDirectDownloadURL(AbstractUserContext userContext, string fileReferenceId)
        {
            return Invoke("GetDirectDownloadURL", service => service.GetDirectDownloadURL(userContext, fileReferenceId));
        }
    }
}
