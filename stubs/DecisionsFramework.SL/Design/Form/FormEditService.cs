// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): contract of the server's
// FormEditService (the operations the client calls) and its client, which reaches the implementation registered
// with ServiceClientFactory (no server here).
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.ServiceLayer.Utilities;
using System;

namespace DecisionsFramework.Design.Form
{
    public partial interface IFormEditServiceContract
    {
        string GetEditObjectContext(AbstractUserContext userContext, DataPair input);
    }

    public partial class FormEditServiceClient : ServiceClientBase<IFormEditServiceContract>
    {
        public string GetEditObjectContext(AbstractUserContext userContext, DataPair input)
        {
            return Invoke("GetEditObjectContext", s => s.GetEditObjectContext(userContext, input));
        }
    }
}
