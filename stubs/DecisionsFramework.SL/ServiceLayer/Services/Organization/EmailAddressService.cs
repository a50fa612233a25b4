// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): contract of the server's
// EmailAddressService (the operations the client calls) and its client, which reaches the implementation registered
// with ServiceClientFactory (no server here).
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Utilities;
using System;

namespace DecisionsFramework.ServiceLayer.Services.Organization
{
    public partial interface IEmailAddressServiceContract
    {
        EmailAddress AddEmailAddressFromEditorContext(AbstractUserContext userContext, string editorId, string ownerId);
        EmailAddress[] GetPermittedEmailAddressesForOwner(AbstractUserContext userContext, string ownerId, bool readOnly);
    }

    public partial class EmailAddressServiceClient : ServiceClientBase<IEmailAddressServiceContract>
    {
        public EmailAddress AddEmailAddressFromEditorContext(AbstractUserContext userContext, string editorId, string ownerId)
        {
            return Invoke("AddEmailAddressFromEditorContext", s => s.AddEmailAddressFromEditorContext(userContext, editorId, ownerId));
        }

        public EmailAddress[] GetPermittedEmailAddressesForOwner(AbstractUserContext userContext, string ownerId, bool readOnly)
        {
            return Invoke("GetPermittedEmailAddressesForOwner", s => s.GetPermittedEmailAddressesForOwner(userContext, ownerId, readOnly));
        }
    }
}
