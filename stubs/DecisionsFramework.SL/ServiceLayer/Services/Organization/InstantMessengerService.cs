// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): contract of the server's
// InstantMessengerService (the operations the client calls) and its client, which reaches the implementation registered
// with ServiceClientFactory (no server here).
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Utilities;
using System;

namespace DecisionsFramework.ServiceLayer.Services.Organization
{
    public partial interface IInstantMessengerServiceContract
    {
        InstantMessengerAddress AddInstantMessengerFromEditorContext(AbstractUserContext userContext, string editorId, string ownerId);
        InstantMessengerAddress[] GetPermittedInstantMessengerAddressesForOwner(AbstractUserContext userContext, string ownerId, bool readOnly);
    }

    public partial class InstantMessengerServiceClient : ServiceClientBase<IInstantMessengerServiceContract>
    {
        public InstantMessengerAddress AddInstantMessengerFromEditorContext(AbstractUserContext userContext, string editorId, string ownerId)
        {
            return Invoke("AddInstantMessengerFromEditorContext", s => s.AddInstantMessengerFromEditorContext(userContext, editorId, ownerId));
        }

        public InstantMessengerAddress[] GetPermittedInstantMessengerAddressesForOwner(AbstractUserContext userContext, string ownerId, bool readOnly)
        {
            return Invoke("GetPermittedInstantMessengerAddressesForOwner", s => s.GetPermittedInstantMessengerAddressesForOwner(userContext, ownerId, readOnly));
        }
    }
}
