// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): contract of the server's
// FormService (forms shown by a running flow and their submission) and its client, which reaches the
// implementation registered with ServiceClientFactory (no server here).
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using System;
using DecisionsFramework.Design.Flow.Service.Execution;

namespace DecisionsFramework.Design.Form
{
    public partial interface IFormServiceContract
    {
        BaseFormInSessionInstruction GetInstructionFromAssignment(AbstractUserContext userContext, string assignmentId);
        FlowExecutionStateInstruction ProcessForm(AbstractUserContext userContext, string flowTrackingId, string stepTrackingId, string outcomePath, DataPair[] data);
    }

    public partial class FormServiceClient : ServiceClientBase<IFormServiceContract>
    {
        public BaseFormInSessionInstruction GetInstructionFromAssignment(AbstractUserContext userContext, string assignmentId)
        {
            return Invoke("GetInstructionFromAssignment", s => s.GetInstructionFromAssignment(userContext, assignmentId));
        }

        public FlowExecutionStateInstruction ProcessForm(AbstractUserContext userContext, string flowTrackingId, string stepTrackingId, string outcomePath, DataPair[] data)
        {
            return Invoke("ProcessForm", s => s.ProcessForm(userContext, flowTrackingId, stepTrackingId, outcomePath, data));
        }
    }
}

