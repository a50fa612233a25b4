using System;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Services.ContextData;

namespace Welnotec.Host.Actions.Handlers
{
    /// <summary>
    /// Starts the flow named by ElementId with the action's own Data, either as positional pairs or
    /// as named data, chosen by UsePositionalData.
    /// </summary>
    public class RunFlowWithDataActionHandler : BaseActionHandler
    {
        public override void Execute(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            if (!(action is RunFlowWithDataAction))
                throw new ArgumentException("action must be RunFlowAction");

            RunFlowWithDataAction dataAction = (RunFlowWithDataAction)action;

            // The same Data array goes to either helper; only the way it is matched to flow inputs
            // differs.
            if (dataAction.UsePositionalData)
            {
                ShowDesignersHelper.ShowRunFlowWithPositionalData(dataAction.ElementId, dataAction.Data, true);
            }
            else
            {
                ShowDesignersHelper.ShowRunFlowWithData(dataAction.ElementId, dataAction.Data, true);
            }
        }
    }
}
