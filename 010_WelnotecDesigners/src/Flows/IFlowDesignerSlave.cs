using NorbeTix.UI.Workers;

namespace Welnotec.Designers.Flows
{
    /// <summary>
    /// A unit of background work over the flow steps named in FlowStepIds.
    /// </summary>
    public interface IFlowDesignerSlave : IBackgroundWorkItem
    {
        void Run();
        string Label { get; }
        string[] FlowStepIds { get; }
    }
}
