/*
 * Opens the end-form designer for the element named by an EditEndFormAction, once the arguments
 * pass the checks below.
 */
using System;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Utilities;

namespace Welnotec.Host.Actions.Handlers
{
    public class EditEndFormActionHandler : BaseActionHandler
    {
        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            if (entityTypeName == null) throw new ArgumentNullException("entityTypeName");
            if (string.IsNullOrEmpty(entityID)) throw new ArgumentNullException("entityID");
            // A null type name, an empty entity ID or a wrong action type throws before anything
            // opens; the designer gets the action's ElementId, not entityID.
            if (!(action is EditEndFormAction)) throw new ArgumentException("action must be an EditEndFormAction");

            EditEndFormAction editFormAction = (EditEndFormAction) action;

            ShowDesignersHelper.ShowEndFormDesigner(editFormAction.ElementId);
        }
    }
}
