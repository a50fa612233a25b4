/*
 * Checks its arguments, then shows a report preview for the action's element id with no data
 * pairs. entityTypeName must be non-null (an empty string passes), entityID must be non-empty, and
 * the action must be a PreviewReportAction; each failed check throws before any preview.
 */
using System;
using NorbeTix.UI.Actions.Interfaces;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Utilities;
using NorbeTix.UI;
using DecisionsFramework.ServiceLayer.Services.ContextData;

namespace Welnotec.Host.Actions.Handlers
{
    public class PreviewReportActionHandler : BaseActionHandler
    {
        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            if (entityTypeName == null)
                throw new ArgumentNullException("entityTypeName");
            if (string.IsNullOrEmpty(entityID))
                throw new ArgumentNullException("entityID");
            if (!(action is PreviewReportAction))
                throw new ArgumentException("action must be an PreviewReportAction");            
            PreviewReportAction previewAction = (PreviewReportAction)action;

            // When PassInFolderIdAsParam is true, entityID is the first argument; otherwise
            // folderID is. Both calls pass an empty DataPair array.
            if (previewAction.PassInFolderIdAsParam)
            {
                ShowDesignersHelper.ShowReportPreview(entityID, previewAction.ElementId, new DataPair[0]);
            }
            else
            {
                ShowDesignersHelper.ShowReportPreview(folderID, previewAction.ElementId, new DataPair[0]);
            }
        }
    }
}
