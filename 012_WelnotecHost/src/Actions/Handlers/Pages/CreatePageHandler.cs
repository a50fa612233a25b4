/*
 * Opens a CreatePageDialog for the given entity ID, telling it whether the page is public, and
 * reports completion when the dialog closes.
 */
using DecisionsFramework;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Utilities;
using Welnotec.Host.Actions.UI;
using System;
using DecisionsFramework.SL;

namespace Welnotec.Host.Actions.Handlers.Pages
{
    public class CreatePageHandler : BaseActionHandler
    {
        /// <summary>
        /// Set anew on every Execute; it holds whether the current action is a CreatePublicPage.
        /// </summary>
        private bool isPublicPage;
        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderId)
        {
            // Any other action type yields false.
            isPublicPage = action is CreatePublicPage;

            // Runs after the flag is set, so a call that fails here still updates it.
            if (string.IsNullOrEmpty(entityID)) throw new ArgumentNullException("entityID");

            var newPageDialog = new CreatePageDialog(entityID, isPublicPage) { WindowTitle = action.Name };

            // Completion waits for the dialog's Closed event, however the dialog is closed.
            newPageDialog.Closed += (object sender, EventArgs args) => OnExecutionCompleted();
            newPageDialog.Show();
        }
    }
}
