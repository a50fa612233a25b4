// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): contract of the server's
// OtherContactTypeService (the operations the client calls) and its client, which reaches the implementation registered
// with ServiceClientFactory (no server here).
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Utilities;
using System;

namespace DecisionsFramework.ServiceLayer.Services.Organization
{
    public partial interface IOtherContactTypeServiceContract
    {
        OtherContactType[] GetAll(AbstractUserContext userContext);
    }

    public partial class OtherContactTypeServiceClient : ServiceClientBase<IOtherContactTypeServiceContract>
    {
        public OtherContactType[] GetAll(AbstractUserContext userContext)
        {
            return Invoke("GetAll", s => s.GetAll(userContext));
        }
    }
}
