/*
 * Opens an existing page in a DisplayExistingPageDialog keyed by the entity ID and titled with the
 * action's name. OnExecutionCompleted is signalled only when that dialog closes, while Execute
 * itself returns as soon as the dialog is shown.
 */
using DecisionsFramework;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Utilities;
using Welnotec.Host.Actions.UI;
using System;
using DecisionsFramework.SL;
using Welnotec.Core.Helpers;

namespace Welnotec.Host.Actions.Handlers.Pages
{
    public class CreatePageFromConfigHandler : BaseActionHandler
    {
        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            // An empty ID fails here, before any dialog is created.
            if (string.IsNullOrEmpty(entityID)) throw new ArgumentNullException("entityID");

            DisplayExistingPageDialog newPage = new DisplayExistingPageDialog(entityID)
            {
                WindowTitle = action.Name
            };

            // Subscribed before Show so the close cannot be missed.
            newPage.Closed += (a, b) =>
                {
                    OnExecutionCompleted();
                };

            newPage.Show();
        }
    }
}
