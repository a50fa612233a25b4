/*
 * Checks that the action is a RunAgentFlowAction, then creates and shows a
 * RunAgentFlowActionHandlerUI window built from it.
 */
using System;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using Welnotec.Host.Actions.UI;

namespace Welnotec.Host.Actions.Handlers
{
    public class RunAgentFlowActionHandler : BaseActionHandler
    {
        public override void Execute(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, BaseActionType action, string entityId, string entityTypeName, string folderId)
        {
            // Any other action type is rejected here, before a window is created.
            if (!(action is RunAgentFlowAction))
                throw new ArgumentException("Action must be a RunAgentFlowAction.");

            RunAgentFlowAction runAgentFlow = (RunAgentFlowAction)action;
            RunAgentFlowActionHandlerUI execute = new RunAgentFlowActionHandlerUI(runAgentFlow);
            execute.Show();
        }
       
    }
}
