/*
 * Flow toolbox node that exposes a name meant to override another.
 */
namespace Welnotec.Designers.Flows.Toolbox
{
    public interface IFlowStepNameOverrideNode
    {
        string OverrideName { get; }
    }
}
