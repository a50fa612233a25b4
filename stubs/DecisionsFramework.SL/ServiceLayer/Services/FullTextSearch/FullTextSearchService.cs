// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): contract of the server's
// FullTextSearchService (the operations the client calls) and its client, which reaches the implementation registered
// with ServiceClientFactory (no server here).
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Utilities;
using System;

namespace DecisionsFramework.ServiceLayer.Services.FullTextSearch
{
    public partial interface IFullTextSearchServiceContract
    {
        string[] SearchQueryRelevanceOnScoreByIndexName(AbstractUserContext userContext, string indexName, string query, float relevance);
    }

    public partial class FullTextSearchServiceClient : ServiceClientBase<IFullTextSearchServiceContract>
    {
        public string[] SearchQueryRelevanceOnScoreByIndexName(AbstractUserContext userContext, string indexName, string query, float relevance)
        {
            return Invoke("SearchQueryRelevanceOnScoreByIndexName", s => s.SearchQueryRelevanceOnScoreByIndexName(userContext, indexName, query, relevance));
        }
    }
}
