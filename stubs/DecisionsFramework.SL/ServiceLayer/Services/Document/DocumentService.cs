// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): a document stored in a folder,
// and the contract of the server's DocumentService (the operations the editors call) with its client, which
// reaches the implementation registered with ServiceClientFactory.
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Utilities;

namespace DecisionsFramework.ServiceLayer.Services.Document
{
    public partial class Document
    {
        public string DocumentID { get; set; }
        public string DocumentName { get; set; }
    }

    public partial interface IDocumentService
    {
        Document GetByID(AbstractUserContext userContext, string documentId);
        Document[] GetDocumentsByFolderId(AbstractUserContext userContext, string folderId);
    }

    public partial class DocumentServiceClient : ServiceClientBase<IDocumentService>
    {
        public Document GetByID(AbstractUserContext userContext, string documentId)
        {
            return Invoke("GetByID", s => s.GetByID(userContext, documentId));
        }

        public Document[] GetDocumentsByFolderId(AbstractUserContext userContext, string folderId)
        {
            return Invoke("GetDocumentsByFolderId", s => s.GetDocumentsByFolderId(userContext, folderId));
        }
    }
}
