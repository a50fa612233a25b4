/*
 * A flow designer background work item that exposes a Run method.
 */
using NorbeTix.UI.Workers;

namespace Welnotec.Designers.Flows
{
    public partial interface IFlowDesignerSlave : IBackgroundWorkItem
    {
        void Run();
    }
}
