/*
 * Opens the flow designer for the element named by an EditAgentFlowAction. It first checks that
 * the type name is non-null, the entity ID non-empty and the action of the right type.
 */
using System;
using Welnotec.Designers.Flows;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Utilities;

namespace Welnotec.Host.Actions.Handlers
{
    public class EditAgentFlowActionHandler : BaseActionHandler
    {
        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            if (entityTypeName == null) throw new ArgumentNullException("entityTypeName");
            if (string.IsNullOrEmpty(entityID)) throw new ArgumentNullException("entityID");
            // The ID passed to the designer is the action's ElementId; entityID is only validated,
            // never used.
            if (!(action is EditAgentFlowAction)) throw new ArgumentException("action must be an EditFlowAction");

            EditAgentFlowAction editFlowAction = (EditAgentFlowAction)action;

            ShowDesignersHelper.ShowFlowDesigner(editFlowAction.ElementId);
        }
    }
}
