/*
 * Runs a flow from an instruction that the server builds for the acted-on entity. On a new thread,
 * the common action service processes the action by its unique name and entity id. The state it
 * returns is passed to ShowRunFlowFromInstruction.
 */
using System;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Actions.Common;
using NorbeTix.UI.Dialogs;
using System.ServiceModel;
using static NorbeTix.UI.SilverServices;
using DecisionsFramework.SL;

namespace Welnotec.Host.Actions.Handlers
{
    public class RunFlowFromInstructionActionHandler : BaseActionHandler
    {
        public override void Execute(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            if (!(action is RunFlowFromInstructionAction))
                throw new ArgumentException("action must be RunFlowFromInstructionAction");
            RunFlowFromInstructionAction runFlowAction = (RunFlowFromInstructionAction)action;
            if (action is RunFlowFromInstructionAction)
            {
                // Both the service call and the show call run on the started thread, not on the
                // caller's thread.
                SilverDispatcher.StartThread(() =>
                {
                    var state = CommonActionService.ProcessRunFlowFromInstructionAction(userContext, action.ActionUniqueName, entityID);
                    ShowDesignersHelper.ShowRunFlowFromInstruction(state, null);
                });
            }
        }
    }
}
