// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): contract of the server's
// OtherContactService (the operations the client calls) and its client, which reaches the implementation registered
// with ServiceClientFactory (no server here).
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Utilities;
using System;

namespace DecisionsFramework.ServiceLayer.Services.Organization
{
    public partial interface IOtherContactServiceContract
    {
        OtherContact AddOtherContactFromEditorContext(AbstractUserContext userContext, string editorId, string ownerId);
        OtherContact[] GetPermittedOtherContactsForOwner(AbstractUserContext userContext, string ownerId, bool readOnly);
    }

    public partial class OtherContactServiceClient : ServiceClientBase<IOtherContactServiceContract>
    {
        public OtherContact AddOtherContactFromEditorContext(AbstractUserContext userContext, string editorId, string ownerId)
        {
            return Invoke("AddOtherContactFromEditorContext", s => s.AddOtherContactFromEditorContext(userContext, editorId, ownerId));
        }

        public OtherContact[] GetPermittedOtherContactsForOwner(AbstractUserContext userContext, string ownerId, bool readOnly)
        {
            return Invoke("GetPermittedOtherContactsForOwner", s => s.GetPermittedOtherContactsForOwner(userContext, ownerId, readOnly));
        }
    }
}
