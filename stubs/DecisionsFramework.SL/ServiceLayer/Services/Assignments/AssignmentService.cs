// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): contract of the server's
// AssignmentService (the operations the client calls) and its client, which reaches the implementation registered
// with ServiceClientFactory (no server here).
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Utilities;
using System;

namespace DecisionsFramework.ServiceLayer.Services.Assignments
{
    public partial interface IAssignmentServiceContract
    {
        AssignmentSettings GetAssignmentSettings(AbstractUserContext userContext);
    }

    public partial class AssignmentServiceClient : ServiceClientBase<IAssignmentServiceContract>
    {
        public AssignmentSettings GetAssignmentSettings(AbstractUserContext userContext)
        {
            return Invoke("GetAssignmentSettings", s => s.GetAssignmentSettings(userContext));
        }
    }
}
