// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): contract of the server's
// FlowDebugService (breakpoints, debug runs of a flow, their inputs) and its client, which reaches the
// implementation registered with ServiceClientFactory (no server here).
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using System;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Flow.Service.Execution;

namespace DecisionsFramework.Design.Flow.Service.Debugging
{
    public partial interface IFlowDebugServiceContract
    {
        FlowBreakpoint[] GetMyBreakpointsForFlow(AbstractUserContext userContext, string flowId);
        void AddBreakpoint(AbstractUserContext userContext, string flowId, string flowStepId);
        void ClearBreakpoint(AbstractUserContext userContext, string flowId, string flowStepId);
        DataDescription[] GetFlowInputs(AbstractUserContext userContext, string flowId);
        string RegisterContextProviderForInputs(AbstractUserContext userContext, string flowId);
        string GetOverrideDebugUIClassName(AbstractUserContext userContext, string flowId);
        FlowExecutionStateInstruction StartFlowWithTrackingId(AbstractUserContext userContext, string flowId, string flowTrackingId);
        FlowExecutionStateInstruction StartFlowWithEditingDataAndTrackingId(AbstractUserContext userContext, string flowId, string editingContextId, string flowTrackingId);
        void PauseExecution(AbstractUserContext userContext, string flowTrackingId);
        void ResumeExecution(AbstractUserContext userContext, string flowTrackingId, string flowStateDataContextId);
        void StopDebugging(AbstractUserContext userContext, string flowTrackingId);
    }

    public partial class FlowDebugServiceClient : ServiceClientBase<IFlowDebugServiceContract>
    {
        public FlowBreakpoint[] GetMyBreakpointsForFlow(AbstractUserContext userContext, string flowId)
        {
            return Invoke("GetMyBreakpointsForFlow", s => s.GetMyBreakpointsForFlow(userContext, flowId));
        }

        public void AddBreakpoint(AbstractUserContext userContext, string flowId, string flowStepId)
        {
            Invoke("AddBreakpoint", s => s.AddBreakpoint(userContext, flowId, flowStepId));
        }

        public void ClearBreakpoint(AbstractUserContext userContext, string flowId, string flowStepId)
        {
            Invoke("ClearBreakpoint", s => s.ClearBreakpoint(userContext, flowId, flowStepId));
        }

        public DataDescription[] GetFlowInputs(AbstractUserContext userContext, string flowId)
        {
            return Invoke("GetFlowInputs", s => s.GetFlowInputs(userContext, flowId));
        }

        public string RegisterContextProviderForInputs(AbstractUserContext userContext, string flowId)
        {
            return Invoke("RegisterContextProviderForInputs", s => s.RegisterContextProviderForInputs(userContext, flowId));
        }

        public string GetOverrideDebugUIClassName(AbstractUserContext userContext, string flowId)
        {
            return Invoke("GetOverrideDebugUIClassName", s => s.GetOverrideDebugUIClassName(userContext, flowId));
        }

        public FlowExecutionStateInstruction StartFlowWithTrackingId(AbstractUserContext userContext, string flowId, string flowTrackingId)
        {
            return Invoke("StartFlowWithTrackingId", s => s.StartFlowWithTrackingId(userContext, flowId, flowTrackingId));
        }

        public FlowExecutionStateInstruction StartFlowWithEditingDataAndTrackingId(AbstractUserContext userContext, string flowId, string editingContextId, string flowTrackingId)
        {
            return Invoke("StartFlowWithEditingDataAndTrackingId", s => s.StartFlowWithEditingDataAndTrackingId(userContext, flowId, editingContextId, flowTrackingId));
        }

        public void PauseExecution(AbstractUserContext userContext, string flowTrackingId)
        {
            Invoke("PauseExecution", s => s.PauseExecution(userContext, flowTrackingId));
        }

        public void ResumeExecution(AbstractUserContext userContext, string flowTrackingId, string flowStateDataContextId)
        {
            Invoke("ResumeExecution", s => s.ResumeExecution(userContext, flowTrackingId, flowStateDataContextId));
        }

        public void StopDebugging(AbstractUserContext userContext, string flowTrackingId)
        {
            Invoke("StopDebugging", s => s.StopDebugging(userContext, flowTrackingId));
        }
    }
}

