// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the instructions a running
// flow sends the client (the state of the flow; a form to show in the session).
namespace DecisionsFramework.Design.Flow.Service.Execution
{
    public partial class FlowExecutionStateInstruction
    {
    }

    public partial class BaseFormInSessionInstruction : FlowExecutionStateInstruction
    {
    }
}
