// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): contract of the server's
// QueryDefinitionService (query definitions: the editing context of a query and running it as a polled request) and its client, which reaches the implementation registered with
// ServiceClientFactory (no server here).
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.ServiceLayer.Utilities;

namespace DecisionsFramework.ServiceLayer.Services.DatabaseIntegration
{
    public partial interface IQueryDefinitionServiceContract
    {
        string RegisterQueryInfoContext(AbstractUserContext userContext, string databaseId, string queryId);
        void UnRegisterQueryInfoContext(AbstractUserContext userContext, string contextId);
        string StartExecuteByContextId(AbstractUserContext userContext, string contextId, int? limit);
        DataPair GetExecuteByContextId(AbstractUserContext userContext, string contextId, string requestId);
        RequestStatus GetRequestStatus(AbstractUserContext userContext, string requestId);
        string GetRequestError(AbstractUserContext userContext, string requestId);
    }

    public partial class QueryDefinitionServiceClient : ServiceClientBase<IQueryDefinitionServiceContract>
    {
        public string RegisterQueryInfoContext(AbstractUserContext userContext, string databaseId, string queryId)
        {
            return Invoke("RegisterQueryInfoContext", s => s.RegisterQueryInfoContext(userContext, databaseId, queryId));
        }

        public void UnRegisterQueryInfoContext(AbstractUserContext userContext, string contextId)
        {
            Invoke("UnRegisterQueryInfoContext", s => s.UnRegisterQueryInfoContext(userContext, contextId));
        }

        public string StartExecuteByContextId(AbstractUserContext userContext, string contextId, int? limit)
        {
            return Invoke("StartExecuteByContextId", s => s.StartExecuteByContextId(userContext, contextId, limit));
        }

        public DataPair GetExecuteByContextId(AbstractUserContext userContext, string contextId, string requestId)
        {
            return Invoke("GetExecuteByContextId", s => s.GetExecuteByContextId(userContext, contextId, requestId));
        }

        public RequestStatus GetRequestStatus(AbstractUserContext userContext, string requestId)
        {
            return Invoke("GetRequestStatus", s => s.GetRequestStatus(userContext, requestId));
        }

        public string GetRequestError(AbstractUserContext userContext, string requestId)
        {
            return Invoke("GetRequestError", s => s.GetRequestError(userContext, requestId));
        }
    }
}
