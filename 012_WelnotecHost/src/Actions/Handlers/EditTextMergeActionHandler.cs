/*
 * Opens the text-merge designer for an element in a folder after checking the arguments and the
 * action type.
 */
using System;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;

namespace Welnotec.Host.Actions.Handlers
{
    public sealed class EditTextMergeActionHandler : BaseActionHandler
    {
        public override void Execute(AbstractUserContext userContext, DecisionsFramework.ServiceLayer.Actions.BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            // entityTypeName must not be null and entityID must not be empty. The action must be
            // an EditTextMergeAction, otherwise an ArgumentException is thrown.
            if (entityTypeName == null)
                throw new ArgumentNullException("entityTypeName");
            if (String.IsNullOrEmpty(entityID))
                throw new ArgumentNullException("entityID");
            if (!(action is EditTextMergeAction))
                throw new ArgumentException("action must be an EditTextMergeAction");

            EditTextMergeAction editAction = (EditTextMergeAction)action;
            // The designer is located by folderID and the action's ElementId. folderID is not
            // checked.
            ShowDesignersHelper.ShowTextMergeDesigner(folderID, editAction.ElementId);

        }
    }
}
