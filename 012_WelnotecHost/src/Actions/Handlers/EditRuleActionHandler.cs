/*
 * Opens the rule designer for either a rule or a truth-table element after checking the arguments.
 */
using System;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;

namespace Welnotec.Host.Actions.Handlers
{
    public sealed class EditRuleActionHandler : BaseActionHandler
    {
        public override void Execute(AbstractUserContext userContext, DecisionsFramework.ServiceLayer.Actions.BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            if (entityTypeName == null)
                throw new ArgumentNullException("entityTypeName");
            if (String.IsNullOrEmpty(entityID))
                throw new ArgumentNullException("entityID");
            // Two action types are accepted here. Anything else throws an ArgumentException.
            if (!(action is EditRuleAction) && !(action is EditTruthTableAction))
                throw new ArgumentException("action must be an EditRuleAction");
            // Both accepted types are read through RegistrationElementAction to get ElementId, so
            // each must derive from it or this cast throws.
            RegistrationElementAction editAction = (RegistrationElementAction)action;

            ShowDesignersHelper.ShowRuleDesigner(editAction.ElementId, null);

        }
    }
}
