// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): contract of the server's
// ClientEventsService (the operations the client calls) and its client, which reaches the implementation registered
// with ServiceClientFactory (no server here).
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.ServiceLayer.Utilities;
using System;

namespace DecisionsFramework.ServiceLayer.Services.ClientEvents
{
    public partial interface IClientEventsServiceContract
    {
        void RegisterSession(AbstractUserContext userContext, string sessionId);
        void UnRegisterSession(AbstractUserContext userContext, string sessionId);
        void RegisterForEvent(AbstractUserContext userContext, string sessionId, string eventId);
        void RegisterForEvents(AbstractUserContext userContext, string sessionId, string[] eventIds);
        void UnRegisterForEvent(AbstractUserContext userContext, string sessionId, string eventId);
        void PingWithFolders(AbstractUserContext userContext, string sessionId, string[] folderIds);
        void Echo();
        DataPair[] GetEventsForSession(AbstractUserContext userContext, string sessionId);
        void BroadcastEvent(AbstractUserContext userContext, string sessionId, string eventId, object eventData);
    }

    public partial class ClientEventsServiceClient : ServiceClientBase<IClientEventsServiceContract>
    {
        public void RegisterSession(AbstractUserContext userContext, string sessionId)
        {
            Invoke("RegisterSession", s => s.RegisterSession(userContext, sessionId));
        }

        public void UnRegisterSession(AbstractUserContext userContext, string sessionId)
        {
            Invoke("UnRegisterSession", s => s.UnRegisterSession(userContext, sessionId));
        }

        public void RegisterForEvent(AbstractUserContext userContext, string sessionId, string eventId)
        {
            Invoke("RegisterForEvent", s => s.RegisterForEvent(userContext, sessionId, eventId));
        }

        public void RegisterForEvents(AbstractUserContext userContext, string sessionId, string[] eventIds)
        {
            Invoke("RegisterForEvents", s => s.RegisterForEvents(userContext, sessionId, eventIds));
        }

        public void UnRegisterForEvent(AbstractUserContext userContext, string sessionId, string eventId)
        {
            Invoke("UnRegisterForEvent", s => s.UnRegisterForEvent(userContext, sessionId, eventId));
        }

        public void PingWithFolders(AbstractUserContext userContext, string sessionId, string[] folderIds)
        {
            Invoke("PingWithFolders", s => s.PingWithFolders(userContext, sessionId, folderIds));
        }

        public void Echo()
        {
            Invoke("Echo", s => s.Echo());
        }

        public DataPair[] GetEventsForSession(AbstractUserContext userContext, string sessionId)
        {
            return Invoke("GetEventsForSession", s => s.GetEventsForSession(userContext, sessionId));
        }

        public void BroadcastEvent(AbstractUserContext userContext, string sessionId, string eventId, object eventData)
        {
            Invoke("BroadcastEvent", s => s.BroadcastEvent(userContext, sessionId, eventId, eventData));
        }
    }
}
