/*
 * Flow toolbox node that carries step information and can update its pinned status.
 */
using DecisionsFramework.Design.Flow;

namespace Welnotec.Designers.Flows.Toolbox
{
    public interface IFlowStepInformationNode
    {
        FlowStepToolboxInformation Information { get; }
        void UpdateFavoriteStatus(bool isPinned);
    }
}
