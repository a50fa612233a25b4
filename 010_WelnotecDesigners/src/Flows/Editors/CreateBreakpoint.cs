/*
 * Breakpoint editor whose queued slave, labelled "creating breakpoint...", adds a breakpoint for
 * the step through the flow debug service.
 */
using DecisionsFramework.Design.Flow.Service.Debugging;
using NorbeTix.UI;

namespace Welnotec.Designers.Flows.Editors
{
    public sealed class CreateBreakpoint : BreakpointEditorBase
    {
        public CreateBreakpoint() : base("creating breakpoint...") {}

        protected override void ExecuteServiceAction(string flowId, string flowStepId)
        {
            FlowDebugServiceClient client = new FlowDebugServiceClient();
            client.AddBreakpoint(SilverServices.Context, flowId, flowStepId);
        }
    }
}
