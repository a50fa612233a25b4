// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): contract of the server's
// FlowExecutionService (the operations the flow run views call) and its client, which reaches the
// implementation registered with ServiceClientFactory (no server here).
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using System;
using DecisionsFramework.Design.Flow.Mapping;

namespace DecisionsFramework.Design.Flow.Service.Execution
{
    public partial interface IFlowExecutionServiceContract
    {
        DataDescription[] GetFlowInputs(AbstractUserContext userContext, string flowId);
        FlowExecutionStateInstruction StartFlow(AbstractUserContext userContext, string flowId, string folderId, string pageName);
    }

    public partial class FlowExecutionServiceClient : ServiceClientBase<IFlowExecutionServiceContract>
    {
        public DataDescription[] GetFlowInputs(AbstractUserContext userContext, string flowId)
        {
            return Invoke("GetFlowInputs", s => s.GetFlowInputs(userContext, flowId));
        }

        public FlowExecutionStateInstruction StartFlow(AbstractUserContext userContext, string flowId, string folderId, string pageName)
        {
            return Invoke("StartFlow", s => s.StartFlow(userContext, flowId, folderId, pageName));
        }
    }
}

