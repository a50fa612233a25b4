// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): contract of the server's
// PortalLockService (the operations the client calls) and its client, which reaches the implementation registered
// with ServiceClientFactory (no server here).
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Utilities;
using System;

namespace DecisionsFramework.ServiceLayer.Services.PortalLock
{
    public partial interface IPortalLockServiceContract
    {
        void UnLockPortal(AbstractUserContext userContext, string sessionId, string password);
    }

    public partial class PortalLockServiceClient : ServiceClientBase<IPortalLockServiceContract>
    {
        public void UnLockPortal(AbstractUserContext userContext, string sessionId, string password)
        {
            Invoke("UnLockPortal", s => s.UnLockPortal(userContext, sessionId, password));
        }
    }
}
