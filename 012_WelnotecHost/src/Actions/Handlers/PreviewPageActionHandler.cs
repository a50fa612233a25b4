/*
 * Checks its arguments, then opens a page preview for the action's element id within folderID,
 * which is not checked. entityTypeName must be non-null (an empty string passes), entityID must be
 * non-empty, and the action must be a PreviewPageAction, or an exception is thrown.
 */
using System;
using NorbeTix.UI.Actions.Interfaces;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Utilities;

namespace Welnotec.Host.Actions.Handlers
{
    public class PreviewPageActionHandler : BaseActionHandler
    {
        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            if (entityTypeName == null)
                throw new ArgumentNullException("entityTypeName");
            if (string.IsNullOrEmpty(entityID))
                throw new ArgumentNullException("entityID");
            if (!(action is PreviewPageAction))
                throw new ArgumentException("action must be an PreviewPageAction");

            PreviewPageAction previewAction = (PreviewPageAction)action;
            ShowDesignersHelper.ShowPagePreview(folderID, previewAction.ElementId);
        }
    }
}
