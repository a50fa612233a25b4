/*
 * Opens the report designer for a report element, as the wizard-flavoured edit action, after the
 * same argument checks as the plain report edit.
 */
using System;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using System.Collections.Generic;

namespace Welnotec.Host.Actions.Handlers
{
    public class EditReportViaWizardActionHandler : BaseActionHandler
    {
        public override void Execute(AbstractUserContext userContext, DecisionsFramework.ServiceLayer.Actions.BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            // entityTypeName must not be null and entityID must not be empty. The action must be
            // an EditReportViaWizardAction, otherwise an ArgumentException is thrown.
            if (entityTypeName == null)
                throw new ArgumentNullException("entityTypeName");
            if (String.IsNullOrEmpty(entityID))
                throw new ArgumentNullException("entityID");
            if (!(action is EditReportViaWizardAction))
                throw new ArgumentException("action must be an EditReportViaWizardAction");

            EditReportViaWizardAction editAction = (EditReportViaWizardAction)action;

            // An empty, non-null dictionary is passed as the launch information, where the plain
            // report handler passes null. This is the only difference between the two calls.
            Dictionary<string, string> launchInfo = new Dictionary<string, string>();

            ShowDesignersHelper.ShowReportDesigner(editAction.ElementId, launchInfo);

        }
    }
}
