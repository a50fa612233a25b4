/*
 * Opens the designer's print dialog for the page named by an ExportPageAction. It uses the
 * action's own folder ID when one is set, and otherwise the folder the action ran in.
 */
using System;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Utilities;

namespace Welnotec.Host.Actions.Handlers.Pages
{
    public sealed class ExportPageActionHandler : BaseActionHandler
    {
        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            ExportPageAction page = action as ExportPageAction;
            // Any other action type is rejected with an ArgumentException before anything is
            // shown.
            if (page == null)
                throw new ArgumentException("Incorrect action type.", "action");

            // overriden folder ID needs to be checked:
            string overridenId = page.OverridenFolderId;
            // A whitespace-only override counts as absent.
            string actualFolderId = String.IsNullOrWhiteSpace(overridenId) ? folderID : overridenId;

            string pageEntityId = page.ElementId;
            NorbeTix.UI.LocalServices.LocalServicesHelper.DesignerService.ShowPrintDialog(actualFolderId, pageEntityId);           
            
            
        }
    }            
    
}
