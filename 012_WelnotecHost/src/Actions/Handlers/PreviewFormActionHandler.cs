/*
 * Checks its arguments, then opens a preview of the form whose element id the action carries.
 * entityTypeName must be non-null (an empty string passes), entityID must be non-empty, and the
 * action must be a PreviewFormAction; each failed check throws before any preview.
 */
using System;
using NorbeTix.UI.Actions.Interfaces;
using NorbeTix.UI;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Utilities;

namespace Welnotec.Host.Actions.Handlers
{
    public class PreviewFormActionHandler : BaseActionHandler
    {
        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            if (entityTypeName == null)
                throw new ArgumentNullException("entityTypeName");
            if (string.IsNullOrEmpty(entityID))
                throw new ArgumentNullException("entityID");
            if (!(action is PreviewFormAction))
                throw new ArgumentException("action must be an PreviewFormAction");

            PreviewFormAction previewAction = (PreviewFormAction)action;
            ShowDesignersHelper.ShowFormPreview(previewAction.ElementId);
        }
    }
}
