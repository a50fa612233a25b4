/*
 * Handles the accepted text prompt for adding a sub-folder, following the same steps as the
 * root-folder handler but calling the name check with false. An empty answer is refused on the UI
 * thread when EnforceNotEmptyRule is set. Otherwise a background task either sends every entity in
 * one multi-text call or, for a single entity, asks FolderService.EnsureFolderName first. A true
 * result reopens the prompt and feeds an accepted answer back into this method; a false result
 * sends the text to the server, and completion is posted to the UI thread.
 */
using System;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.Utilities.Messaging;
using Welnotec.Host.Actions.UI;
using static NorbeTix.UI.SilverServices;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.Actions;
using Welnotec.Core.Helpers;

namespace Welnotec.Host.Actions.Handlers
{
    public class AddSubFolderActionHandler : GetStringActionHandler
    {
        protected override void AfterAcceptDialog(AbstractUserContext userContext, EntityActionInfo[] entities, Welnotec.Host.Actions.UI.StringEditDialog dialog, GetStringAction action)
        {
            string answer = dialog.GetAnswer();
            // Only the flag decides whether an empty answer is rejected; with it off, null or
            // empty text reaches the server.
            if (action.EnforceNotEmptyRule && String.IsNullOrEmpty(answer))
            {
                MessageDialog.Show("Text cannot be empty", MessageDialogIcon.Error);
            }
            else
            {
                SilverInvoker.SafeExecuteAsync(() =>
                {
                    // More than one entity skips the name check entirely and lets the server
                    // handle all of them together.
                    if (entities.Length > 1)
                    {
                        // Call on the server
                        CommonActionService.ProcessMultiTextAction(userContext,
                            ActionMessageUtils.GetEntityActions(entities), answer);
                    }
                    else if(entities.Length == 1)
                    {
                        // Passing false here is the only difference from the root-folder version
                        // of this check.
                        if(FolderService.EnsureFolderName(userContext, entities[0].EntityID, answer, false))
                        {
                            SilverInvoker.SafeExecuteUI(() =>
                            {
                                var editDialog = new Welnotec.Host.Actions.UI.StringEditDialog();
                                // The current answer becomes the dialog's starting text, and the
                                // message shown is the same text the root-folder handler uses.
                                editDialog.SetupDialog(action.Title, $"Root folder with name '{answer}' already exists. Please enter a different name", answer, action.TextType);
                                editDialog.Show();
                                // Accepting the new dialog calls this method recursively, so the
                                // retry is checked exactly like the first answer; any other close
                                // drops the request.
                                editDialog.Closed += (sender, args) =>
                                {
                                    if (editDialog.DialogResult == true)
                                    {
                                        AfterAcceptDialog(userContext, entities, editDialog, action);
                                    }
                                };
                            });
                            
                        }
                        else
                        {
                            // Call on the server
                            CommonActionService.ProcessTextAction(userContext, entities[0].ActionID, entities[0].EntityID,
                            answer);
                        }
                    }
                    
                    // Runs on every non-empty path, including zero entities and the retry case,
                    // where it does not wait for the retry dialog.
                    SilverInvoker.SafeExecuteUI(OnExecutionCompleted);
                });
            }
        }
    }
}
