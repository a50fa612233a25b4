// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the knowledge base items
// (articles, FAQs, alerts, documents, links) and the contract of the server's KnowledgeBaseService (the
// operations the client calls) with its client, which reaches the implementation registered with
// ServiceClientFactory (no server here).
using System;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Utilities;

namespace DecisionsFramework.ServiceLayer.Services.KnowledgeBase
{
    public enum KnowledgeBaseType
    {
        Article,
        FAQ,
        Alert,
        Document,
        Link,
        InternalLink
    }

    /// <summary>One knowledge base item as the knowledge base part lists it.</summary>
    public class KnowledgeBaseResult
    {
        public string ID { get; set; }
        public string EntityName { get; set; }
        public string Description { get; set; }
        public string EntityFolderId { get; set; }
        public DateTime ModifiedDate { get; set; }
        public KnowledgeBaseType EntityType { get; set; }
        public bool IsArticle { get; set; }
        public bool IsFAQ { get; set; }
        public bool IsAlert { get; set; }
        public bool IsDocument { get; set; }
        public bool IsExternalLink { get; set; }
        public bool IsInternalLink { get; set; }
    }

    /// <summary>Entity of a link to a web address kept in the knowledge base.</summary>
    public class ExternalLink
    {
    }

    /// <summary>Entity of a link to a folder or page kept in the knowledge base.</summary>
    public class InternalLink
    {
    }

    public interface IKnowledgeBaseServiceContract
    {
        KnowledgeBaseResult[] GetKnowledgeBaseItemsByFolder(AbstractUserContext userContext, string folderId);
        KnowledgeBaseResult[] SearchKnowledeBaseItemsByType(AbstractUserContext userContext, string searchText, string postedBy, string[] knowledgeBaseTypes, DateTime? postedAfter, DateTime? postedBefore, string folderId);
    }

    public class KnowledgeBaseServiceClient : ServiceClientBase<IKnowledgeBaseServiceContract>
    {
        public KnowledgeBaseResult[] GetKnowledgeBaseItemsByFolder(AbstractUserContext userContext, string folderId)
        {
            return Invoke("GetKnowledgeBaseItemsByFolder", s => s.GetKnowledgeBaseItemsByFolder(userContext, folderId));
        }

        public KnowledgeBaseResult[] SearchKnowledeBaseItemsByType(AbstractUserContext userContext, string searchText, string postedBy, string[] knowledgeBaseTypes, DateTime? postedAfter, DateTime? postedBefore, string folderId)
        {
            return Invoke("SearchKnowledeBaseItemsByType", s => s.SearchKnowledeBaseItemsByType(userContext, searchText, postedBy, knowledgeBaseTypes, postedAfter, postedBefore, folderId));
        }
    }
}
