// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the FlowExecutionService
// operations that start a flow with input data or with the inputs a user entered in an editing context
// (called by part 012's run-flow windows and 007's tiles). They reach the implementation registered with
// ServiceClientFactory (no server here).
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer.Services.ContextData;

namespace DecisionsFramework.Design.Flow.Service.Execution
{
    public partial interface IFlowExecutionServiceContract
    {
        FlowExecutionStateInstruction StartFlowWithData(AbstractUserContext userContext, string flowId, DataPair[] data);
        FlowExecutionStateInstruction StartFlowWithPositionalData(AbstractUserContext userContext, string flowId, DataPair[] data);
        FlowExecutionStateInstruction StartFlowWithEditingContext(AbstractUserContext userContext, string flowId, string editingContextId);
    }

    public partial class FlowExecutionServiceClient
    {
        /// <summary>Starts the flow; each pair gives the input of that name.</summary>
        public FlowExecutionStateInstruction StartFlowWithData(AbstractUserContext userContext, string flowId, DataPair[] data)
        {
            return Invoke("StartFlowWithData", s => s.StartFlowWithData(userContext, flowId, data));
        }

        /// <summary>Starts the flow; the pairs give its inputs in order.</summary>
        public FlowExecutionStateInstruction StartFlowWithPositionalData(AbstractUserContext userContext, string flowId, DataPair[] data)
        {
            return Invoke("StartFlowWithPositionalData", s => s.StartFlowWithPositionalData(userContext, flowId, data));
        }

        /// <summary>Starts the flow with the inputs held by the editing context of the flow input dialog.</summary>
        public FlowExecutionStateInstruction StartFlowWithEditingContext(AbstractUserContext userContext, string flowId, string editingContextId)
        {
            return Invoke("StartFlowWithEditingContext", s => s.StartFlowWithEditingContext(userContext, flowId, editingContextId));
        }
    }
}
