/*
 * Breakpoint editor whose service action clears the breakpoint on the given flow step through the
 * flow debug service; it passes the status text "removing breakpoint..." to its base class.
 */
using DecisionsFramework.Design.Flow.Service.Debugging;
using NorbeTix.UI;

namespace Welnotec.Designers.Flows.Editors
{
    public sealed class RemoveBreakpoint : BreakpointEditorBase
    {
        public RemoveBreakpoint()
            : base("removing breakpoint...")
        { }

        protected override void ExecuteServiceAction(string flowId, string flowStepId)
        {
            var debugService = new FlowDebugServiceClient();
            debugService.ClearBreakpoint(SilverServices.Context, flowId, flowStepId);
        }
    }
}
