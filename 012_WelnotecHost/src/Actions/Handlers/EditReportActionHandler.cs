/*
 * Opens the report designer for a report element after validating the arguments and the action
 * type.
 */
using System;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;

namespace Welnotec.Host.Actions.Handlers
{
    public class EditReportActionHandler : BaseActionHandler
    {
        public override void Execute(AbstractUserContext userContext, DecisionsFramework.ServiceLayer.Actions.BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            // entityTypeName must not be null and entityID must not be empty. The action must be
            // an EditReportAction, otherwise an ArgumentException is thrown.
            if (entityTypeName == null)
                throw new ArgumentNullException("entityTypeName");
            if (String.IsNullOrEmpty(entityID))
                throw new ArgumentNullException("entityID");
            if (!(action is EditReportAction))
                throw new ArgumentException("action must be an EditReportAction");

            EditReportAction editAction = (EditReportAction)action;

            // Launch information is passed as null here, unlike the wizard variant.
            ShowDesignersHelper.ShowReportDesigner(editAction.ElementId, null);

        }
    }
}
