/*
 * Handles the accepted text prompt for adding a root folder. The answer is checked on the UI
 * thread; then, on a background thread, several entities go to the server in one multi-text call,
 * while a single entity is first checked through FolderService.EnsureFolderName. When that check
 * returns true, a fresh prompt opens with an "already exists" message and the same answer, and
 * accepting it runs this method again; otherwise the text goes to the server for that entity.
 * OnExecutionCompleted is then posted back to the UI thread.
 */
using System;
using NorbeTix.UI.Actions;
using NorbeTix.UI.Dialogs;
using static NorbeTix.UI.SilverServices;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.Utilities.Messaging;
using Welnotec.Core.Helpers;

namespace Welnotec.Host.Actions.Handlers
{
    public class AddRootFolderActionHandler : GetStringActionHandler
    {
        protected override void AfterAcceptDialog(AbstractUserContext userContext, EntityActionInfo[] entities, Welnotec.Host.Actions.UI.StringEditDialog dialog, GetStringAction action)
        {
            string answer = dialog.GetAnswer();
            // With EnforceNotEmptyRule off, a null or empty answer is not stopped here and goes on
            // to the server calls below.
            if (action.EnforceNotEmptyRule && String.IsNullOrEmpty(answer))
            {
                MessageDialog.Show("Text cannot be empty", MessageDialogIcon.Error);
            }
            else
            {
                SilverInvoker.SafeExecuteAsync(() =>
                {
                    // With zero entities neither server call is made, but OnExecutionCompleted
                    // below still runs.
                    if (entities.Length > 1)
                    {
                        // Call on the server
                        CommonActionService.ProcessMultiTextAction(userContext,
                            ActionMessageUtils.GetEntityActions(entities), answer);
                    }
                    else if(entities.Length == 1)
                    {
                        // The last argument, true, is what separates this handler from the
                        // sub-folder one, which passes false.
                        if(FolderService.EnsureFolderName(userContext, entities[0].EntityID, answer, true))
                        {
                            SilverInvoker.SafeExecuteUI(() =>
                            {
                                var editDialog = new Welnotec.Host.Actions.UI.StringEditDialog();
                                // The rejected answer is passed back as the starting text, so the
                                // user edits it rather than retyping it.
                                editDialog.SetupDialog(action.Title, $"Root folder with name '{answer}' already exists. Please enter a different name", answer, action.TextType);
                                editDialog.Show();
                                // The handler is attached after Show, and it re-enters
                                // AfterAcceptDialog with the new dialog, so each accepted retry
                                // goes through the same empty check and name check; closing
                                // without accepting ends the chain.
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
                    
                    // This is reached as soon as the retry dialog has been handed to the UI
                    // thread, without waiting for the user to close it.
                    SilverInvoker.SafeExecuteUI(OnExecutionCompleted);
                });
            }
        }
    }
}
