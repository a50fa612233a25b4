/*
 * Opens the page designer for a page element after checking the arguments and the action type.
 */
using System;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;

namespace Welnotec.Host.Actions.Handlers
{
    public class EditPageActionHandler : BaseActionHandler
    {
        public override void Execute(AbstractUserContext userContext, DecisionsFramework.ServiceLayer.Actions.BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            // entityTypeName may be empty but not null, while entityID must be non-empty. The
            // action must be an EditPageAction, otherwise an ArgumentException is thrown.
            if (entityTypeName == null)
                throw new ArgumentNullException("entityTypeName");
            if (String.IsNullOrEmpty(entityID))
                throw new ArgumentNullException("entityID");
            if (!(action is EditPageAction))
                throw new ArgumentException("action must be an EditPageAction");

            EditPageAction editAction = (EditPageAction)action;

            // The designer gets folderID and the action's ElementId. folderID is passed through
            // unchecked.
            ShowDesignersHelper.ShowPageDesigner(folderID, editAction.ElementId, null);

        }
    }
}
