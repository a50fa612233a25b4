/*
 * Checks that the action is a RunFlowWithFormAction and runs its instruction as a flow with a
 * form. The base OnExecutionCompleted is passed to the helper as its completion callback.
 */
using System;
using DecisionsFramework.Design.Form;
using DecisionsFramework.ServiceLayer.Actions;

namespace Welnotec.Host.Actions.Handlers
{
    public class RunFlowWithFormActionHandler : BaseActionHandler
    {
        public override void Execute(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            if (!(action is RunFlowWithFormAction))
                throw new ArgumentException("action must be an RunFlowWithFormAction");

            RunFlowWithFormAction formAction = (RunFlowWithFormAction)action;
            // Completion is signalled through OnExecutionCompleted when the helper calls it, not
            // when this method returns.
            ShowDesignersHelper.ShowRunFlowWithForm(formAction.Intruction, base.OnExecutionCompleted);
        }

    }
}
