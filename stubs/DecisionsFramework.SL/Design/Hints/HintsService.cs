// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): contract of the server's
// HintsService (the hints a designer shows for its context) and its client, which reaches the
// implementation registered with ServiceClientFactory (no server here).
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using System;

namespace DecisionsFramework.Design.Hints
{
    public partial interface IHintsServiceContract
    {
        HintsSearchResult GetHints(AbstractUserContext userContext, DataPair context);
    }

    public partial class HintsServiceClient : ServiceClientBase<IHintsServiceContract>
    {
        public HintsSearchResult GetHints(AbstractUserContext userContext, DataPair context)
        {
            return Invoke("GetHints", s => s.GetHints(userContext, context));
        }
    }
}

