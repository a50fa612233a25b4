/*
 * Takes flow designer slaves through EnqueueSlave.
 */
namespace Welnotec.Designers.Flows
{
    public interface IFlowDesignerSlaveOverseer
    {
        void EnqueueSlave(IFlowDesignerSlave slave);
    }
}
