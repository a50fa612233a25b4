/*
 * Runs one of two preview actions for a text-merge element. It first checks that an entity type
 * name and entity ID were supplied and that the action is one of the two preview action types. It
 * then reads the element ID from the action and either shows a cell preview or opens the cells
 * view in the MVC portal.
 */
using System;
using NorbeTix.UI.Controls.Layers;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Utilities;
using Welnotec.Designers.TextMerge;

namespace Welnotec.Host.Actions.Handlers
{
    public class PreviewCellsMergeActionHandler : BaseActionHandler
    {
        /// <summary>
        /// Overwritten on each Execute call, so it holds the element ID of the last action handled.
        /// </summary>
        private string textMergeId;

        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            if (entityTypeName == null)
                throw new ArgumentNullException("entityTypeName");
            if (string.IsNullOrEmpty(entityID))
                throw new ArgumentNullException("entityID");

            if (!(action is PreviewCellsMergeAction) && !(action is PreviewCellsMergeAsHTMLAction))
                throw new ArgumentException("action must be an PreviewCellsMergeAction or an PreviewCellsMergeAsHTMLAction");

            // The cast throws InvalidCastException if the action is not also a
            // RegistrationElementAction.
            var registrationAction = (RegistrationElementAction)action;
            textMergeId = registrationAction.ElementId;

            if (registrationAction is PreviewCellsMergeAction)
                TextMergePreviewHelper.PreviewCells(textMergeId);
            else if (registrationAction is PreviewCellsMergeAsHTMLAction)
                TextMergePreviewHelper.OpenCellsViewInMVCPortal(textMergeId);
        }
    }
}
