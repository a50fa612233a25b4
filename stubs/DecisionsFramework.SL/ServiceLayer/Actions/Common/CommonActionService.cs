// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): contract of the server's
// CommonActionService (the operations the client calls) and its client, which reaches the implementation registered
// with ServiceClientFactory (no server here).
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Utilities;
using System;

namespace DecisionsFramework.ServiceLayer.Actions.Common
{
    public interface ICommonActionServiceContract
    {
        string TryLease(AbstractUserContext userContext, string actionUniqueName);
        void BreakLease(AbstractUserContext userContext, string actionUniqueName);
        ActionHeader[] GetActionHeadersForAnyEntity(AbstractUserContext userContext, EntityActionType[] actionTypes, string entityTypeName, string entityId);
    }

    public class CommonActionServiceClient : ServiceClientBase<ICommonActionServiceContract>
    {
        public string TryLease(AbstractUserContext userContext, string actionUniqueName)
        {
            return Invoke("TryLease", s => s.TryLease(userContext, actionUniqueName));
        }

        public void BreakLease(AbstractUserContext userContext, string actionUniqueName)
        {
            Invoke("BreakLease", s => s.BreakLease(userContext, actionUniqueName));
        }

        public ActionHeader[] GetActionHeadersForAnyEntity(AbstractUserContext userContext, EntityActionType[] actionTypes, string entityTypeName, string entityId)
        {
            return Invoke("GetActionHeadersForAnyEntity", s => s.GetActionHeadersForAnyEntity(userContext, actionTypes, entityTypeName, entityId));
        }
    }
}
