/*
 * Starts a flow named by the action's ElementId in one of three ways. A RunFlowFromInputAction
 * runs from input. Otherwise the entity id is passed as positional data, or no data is passed at
 * all, depending on PassEntityIdAsInput.
 */
using System;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;

namespace Welnotec.Host.Actions.Handlers
{
    public class RunFlowActionHandler : BaseActionHandler
    {
        public override void Execute(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            if (!(action is RunFlowAction))
                throw new ArgumentException("action must be RunFlowAction");

            RunFlowAction view = (RunFlowAction)action;

            // An action that passed the RunFlowAction check and is also a RunFlowFromInputAction
            // takes this branch before PassEntityIdAsInput is looked at.
            if (action is RunFlowFromInputAction)
            {
                ShowDesignersHelper.ShowRunFlowFromInput(view.ElementId);
            }
            else
            {
                // When set, the flow gets a single pair named "EntityId" that holds the acted-on
                // entity's id.
                if (view.PassEntityIdAsInput)
                {
                    ShowDesignersHelper.ShowRunFlowWithPositionalData(view.ElementId,
                        new DecisionsFramework.ServiceLayer.Services.ContextData.DataPair[]
                        {
                            new DecisionsFramework.ServiceLayer.Services.ContextData.DataPair() { Name = "EntityId", OutputValue = entityID }
                        }, true);
                }
                else
                {
                    // Without the flag, the flow starts with null data.
                    ShowDesignersHelper.ShowRunFlow(view.ElementId, null, true);
                }
            }
        }
    }
}
