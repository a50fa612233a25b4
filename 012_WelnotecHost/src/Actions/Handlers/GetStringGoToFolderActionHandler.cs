/*
 * Prompts for a name for a single entity, submits it as a text action, then navigates to a child
 * path under the folder whose ID is the entity ID. The folder lookup and the submission run on a
 * background thread; completion and navigation are both queued back to the UI thread afterwards.
 */
using System.Windows.Browser;
using DecisionsFramework;
using NorbeTix.UI.Dialogs;
using static NorbeTix.UI.SilverServices;
using DecisionsFramework.ServiceLayer.Actions.Common;
using Welnotec.Host.Actions.UI;
using Welnotec.Core.Helpers;
using Welnotec.Core;
using Welnotec.Host.LocalServices;


namespace Welnotec.Host.Actions.Handlers
{
    public class GetStringGoToFolderActionHandler : BasicGetDataActionHandler<GetStringGoToFolderAction, StringEditDialog>
    {
        #region Protected Overrides Functions

        protected override void BeforeShowDialog( DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, 
                                                  string entityID, 
                                                  StringEditDialog dialog,
                                               GetStringGoToFolderAction action
            )
        {
            // Prefills the prompt from the action's title, label, current answer and text type.
            dialog.SetupDialog( action.Title, action.Label, action.CurrentAnswer, action.TextType );
        }

        protected override void AfterAcceptDialog( DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, 
                                                   string entityID, 
                                                   StringEditDialog dialog,
            GetStringGoToFolderAction action
            )
        {
			// Declared outside the lambda so the UI-thread callback below can read the folder
			// found by the background lookup.
			DecisionsFramework.ServiceLayer.Services.Folder.Folder parentFolder = null;
            var answer = dialog.GetAnswer();

            SilverInvoker.SafeExecuteAsync( () => 
            {
				// The entity ID is treated as a folder ID; the folder is looked up before the text
				// action is processed.
				parentFolder = FolderService.GetByID( userContext, entityID );
                CommonActionService.ProcessTextAction( userContext, action.ActionUniqueName, entityID, answer );
                // Completion is queued before the navigation callback.
                SilverInvoker.SafeExecuteUI( OnExecutionCompleted);
                
            	SilverInvoker.SafeExecuteUI( () => 
				{
					// Navigation is skipped when no folder was found or it has no full path; the
					// text action has already been submitted either way.
					if (parentFolder != null)
					{
						// The answer is appended as a child segment, e.g. a folder path
						// "Root/Projects" with the answer "Alpha" navigates to
						// "Root/Projects/Alpha".
						if( !string.IsNullOrEmpty( parentFolder.FullPath ) )
						{
							// navigate to folder
							NavigateToFolder.Navigate( parentFolder.FullPath + "/" + answer );
						}
					}
				});
            });
        }

        #endregion
    }
}
