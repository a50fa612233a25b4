/*
 * Opens a preview of a text merge element, choosing between a cells view and a text preview from
 * the action's sub-element type. For cells, a flag picks between the MVC portal view and the cell
 * preview.
 */
using System;
using DecisionsFramework.ServiceLayer.Actions;
using Welnotec.Designers.TextMerge;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;

namespace Welnotec.Host.Actions.Handlers
{
    public class PreviewTextMergeActionHandler : BaseActionHandler
    {
        private string textMergeId;

        public override void Execute(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            if (entityTypeName == null)
                throw new ArgumentNullException("entityTypeName");
            if (string.IsNullOrEmpty(entityID))
                throw new ArgumentNullException("entityID");
            // unreal.. but just in case
            if (!(action is PreviewTextMergeAction))
                throw new ArgumentException("action must be a PreviewTextMergeAction");
            PreviewTextMergeAction previewTextMergeAction = (PreviewTextMergeAction)action;
            
            textMergeId = previewTextMergeAction.ElementId;

            // Only the exact string "Cell" takes the cells branch. "Text", any other string and
            // null all fall to the text preview.
            switch (previewTextMergeAction.SubElementType)
            {
                case "Cell":
                    // When ViewCellsInMVC is set, the cells open in the MVC portal instead of the
                    // cell preview.
                    if(previewTextMergeAction.ViewCellsInMVC)
                        TextMergePreviewHelper.OpenCellsViewInMVCPortal(textMergeId);
                    else
                        TextMergePreviewHelper.PreviewCells(textMergeId);
                    break;
                case "Text":
                default:
                    TextMergePreviewHelper.PreviewText(textMergeId);
                    break;
            }
        }
    }
}
