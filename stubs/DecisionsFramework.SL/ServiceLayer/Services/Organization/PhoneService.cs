// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): contract of the server's
// PhoneService (the operations the client calls) and its client, which reaches the implementation registered
// with ServiceClientFactory (no server here).
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Utilities;
using System;

namespace DecisionsFramework.ServiceLayer.Services.Organization
{
    public partial interface IPhoneServiceContract
    {
        Phone AddPhoneFromEditorContext(AbstractUserContext userContext, string editorId, string ownerId, PhoneType phoneType, bool usePhoneType);
        Phone[] GetPermittedPhonesForOwner(AbstractUserContext userContext, string ownerId, bool readOnly);
    }

    public partial class PhoneServiceClient : ServiceClientBase<IPhoneServiceContract>
    {
        public Phone AddPhoneFromEditorContext(AbstractUserContext userContext, string editorId, string ownerId, PhoneType phoneType, bool usePhoneType)
        {
            return Invoke("AddPhoneFromEditorContext", s => s.AddPhoneFromEditorContext(userContext, editorId, ownerId, phoneType, usePhoneType));
        }

        public Phone[] GetPermittedPhonesForOwner(AbstractUserContext userContext, string ownerId, bool readOnly)
        {
            return Invoke("GetPermittedPhonesForOwner", s => s.GetPermittedPhonesForOwner(userContext, ownerId, readOnly));
        }
    }
}
