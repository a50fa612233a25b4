using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;

namespace Welnotec.Host.Actions.UI
{
    /// <summary>
    /// Opens the run window of the agent flow named by the action, asking for its inputs first
    /// when the flow has any.
    /// </summary>
    public class RunAgentFlowActionHandlerUI
    {
        private readonly RunAgentFlowAction action;

        public RunAgentFlowActionHandlerUI(RunAgentFlowAction action)
        {
            this.action = action;
        }

        public void Show()
        {
            ShowDesignersHelper.ShowRunFlow(action.ElementId, null, true);
        }
    }
}
