// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): contract of the server's
// ContactInfoService (the operations the client calls) and its client, which reaches the implementation registered
// with ServiceClientFactory (no server here).
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Utilities;
using System;

namespace DecisionsFramework.ServiceLayer.Services.Organization
{
    public partial interface IContactInfoServiceContract
    {
        ContactInfoOwner GetSecuredContactInfoForOwner(AbstractUserContext userContext, string ownerId, bool readOnly);
    }

    public partial class ContactInfoServiceClient : ServiceClientBase<IContactInfoServiceContract>
    {
        public ContactInfoOwner GetSecuredContactInfoForOwner(AbstractUserContext userContext, string ownerId, bool readOnly)
        {
            return Invoke("GetSecuredContactInfoForOwner", s => s.GetSecuredContactInfoForOwner(userContext, ownerId, readOnly));
        }
    }
}
