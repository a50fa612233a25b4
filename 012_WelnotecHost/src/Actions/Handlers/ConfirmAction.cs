/*
 * Asks the user to confirm an action in a dialog and, once they confirm, has the server process it
 * for one entity or for several. The goto-folder variant then also opens the action's folder. The
 * entity-level Execute overloads do not call the server themselves. Each builds a callback that
 * runs a private Confirm or MultiConfirm through SilverInvoker.SafeExecuteAsync, then hands it to
 * a shared Execute that shows an OKCancelDialog. Cancelling signals OnExecutionCompleted at once.
 * Confirming runs the callback, and the server method signals completion after its call returns.
 */
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Schemas;
using DecisionsFramework.ServiceLayer.Services.Accounts;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.Utilities.Messaging;
using NorbeTix.UI;
using NorbeTix.UI.Actions;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Dialogs;
using static NorbeTix.UI.SilverServices;
using System;
using System.Windows.Controls;
using Welnotec.Core.Helpers;
using Welnotec.Host.LocalServices;

namespace Welnotec.Host.Actions.Handlers
{
    public class ConfirmActionHandler : BaseActionHandler, NorbeTix.UI.Actions.Interfaces.IMultipleActionHandler
    {
        /// <summary>
        /// When true, the dialog shows GroupActionConfirmationMessage instead of Label. Only the
        /// multiple-entity Execute sets it, and nothing here sets it back to false.
        /// </summary>
        private bool forMultipleEntities;

        /// <summary>
        /// Shared by both entity overloads. The cast throws InvalidCastException unless the action
        /// is a ConfirmAction.
        /// </summary>
        public void Execute(AbstractUserContext userContext, BaseActionType action, string folderID, Action confirm)
        {
            ConfirmAction realAction = (ConfirmAction)action;

            String message = realAction.Label;
            // For example, with Label "Delete item?" and a non-empty group message "Delete all
            // selected items?", a multi-entity call shows the group message, while a single-entity
            // call shows the label.
            if (forMultipleEntities && !String.IsNullOrEmpty(realAction.GroupActionConfirmationMessage))
                message = realAction.GroupActionConfirmationMessage;


            OKCancelDialog dlg = null; 
            // OkOnly uses the two-argument SetupDialog with its own buttons; otherwise the
            // action's confirm and non-confirm labels are shown on the buttons.
            if(realAction.OkOnly)
            {
                dlg = OKCancelDialog.SetupDialog(realAction.Title, message);
            }
            else
            {
                dlg = OKCancelDialog.SetupDialog(realAction.Title, message, realAction.ConfirmButtonLabel, realAction.NonConfirmButtonLabel);
            }

            // The confirm branch does not signal completion here; the server-side Confirm does
            // that after the asynchronous call finishes.
            dlg.Closed += (a, b) =>
            {
                if (dlg.IsConfirmed)
                {
                    confirm();
                }
                else
                {
                    OnExecutionCompleted();
                }
            };

            // Reports a 200 by 200 layout size to the base handler before the dialog opens.
            this.OnLayoutResized(200, 200);
            dlg.Show();

        }

        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            // The lambda defers the server call until the user confirms. The action's unique name
            // and the entity id are passed along.
            this.Execute(userContext, action, folderID, () => SilverInvoker.SafeExecuteAsync<AbstractUserContext, string, string>(Confirm, userContext, action.ActionUniqueName, entityID));
        }
        private void Confirm(AbstractUserContext userContext, string actionUniqueName, string entityID)
        {
            CommonActionService.ProcessConfirmAction(userContext, actionUniqueName, entityID);
            // Completion is signalled only after the server call returns.
            OnExecutionCompleted();
        }

        public void Execute(AbstractUserContext userContext, BaseActionType action, EntityActionInfo[] actionIds, string folderID)
        {
            // Must be set before the shared Execute runs, because that method reads it when it
            // picks the message.
            forMultipleEntities = true;
            this.Execute(userContext, action, folderID, () => SilverInvoker.SafeExecuteAsync<AbstractUserContext, string, EntityActionInfo[]>(Confirm, userContext, action.ActionUniqueName, actionIds));
        }
        private void Confirm(AbstractUserContext userContext, string actionUniqueName, EntityActionInfo[] actionIds)
        {
            // More than one item is sent as a batch of entity actions. Exactly one item uses that
            // item's own ActionID and EntityID. An empty array makes no server call and only
            // signals completion.
            if (actionIds.Length > 1)
            {
                CommonActionService.ProcessMultiConfirmAction(userContext, ActionMessageUtils.GetEntityActions(actionIds));
            }
            else if (actionIds.Length == 1)
            {
                CommonActionService.ProcessConfirmAction(userContext, actionIds[0].ActionID, actionIds[0].EntityID);
            }
            OnExecutionCompleted();
        }

    }

    /// <summary>
    /// Like ConfirmActionHandler, but it builds the dialog with custom buttons every time. On
    /// confirm, it also navigates to the action's folder.
    /// </summary>
    public class ConfirmGoToFolderActionHandler : BaseActionHandler, NorbeTix.UI.Actions.Interfaces.IMultipleActionHandler
    {
        public void Execute(AbstractUserContext userContext, BaseActionType action, string folderID, Action confirm)
        {
            ConfirmGoToFolderAction realAction = (ConfirmGoToFolderAction)action;

            // Ignores OkOnly and any group message; the dialog always shows Label with the confirm
            // and non-confirm button texts.
            OKCancelDialog dialog = new OKCancelDialog()
            {
                WindowTitle = realAction.Title,
                OKButtonText = realAction.ConfirmButtonLabel,
                CancelButtonText = realAction.NonConfirmButtonLabel,
                DialogContent = new TextBlock() { Text = realAction.Label }
            };

            dialog.Closed += (a, b) =>
            {
                if (dialog.IsConfirmed)
                {
                    // Starts the asynchronous server call. Navigation below runs right away and
                    // does not wait for that call to finish.
                    confirm();

                    var goToFolderAction = (ConfirmGoToFolderAction)action;
                    if (goToFolderAction == null)
                        throw new ArgumentNullException("action", "ConfirmGoToFolderAction is null");

                    // InNewWindow opens the folder in a separate window with the page name and
                    // alternative-view flag; otherwise only FolderId is used.
                    if (goToFolderAction.InNewWindow)
                        NavigateToFolder.OpenFolderInWindow(goToFolderAction.FolderId, goToFolderAction.PageName, goToFolderAction.ShowAlternativeView);
                    else
                        NavigateToFolder.OpenFolder(goToFolderAction.FolderId);
                }
                else
                {
                    OnExecutionCompleted();
                }
            };

            this.OnLayoutResized(200, 200);
            dialog.Show();
        }
        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            this.Execute(userContext, action, folderID, () => SilverInvoker.SafeExecuteAsync<AbstractUserContext, string, string>(Confirm, userContext, action.ActionUniqueName, entityID));

        }
        public void Execute(AbstractUserContext userContext, BaseActionType action, EntityActionInfo[] actionIds, string folderID)
        {
            // GetEntityActions runs inside the lambda, so actionIds are converted only when the
            // user confirms.
            this.Execute(userContext, action, folderID, () => SilverInvoker.SafeExecuteAsync<AbstractUserContext, EntityAction[]>(MultiConfirm, userContext, ActionMessageUtils.GetEntityActions(actionIds)));
        }
        private void MultiConfirm(AbstractUserContext userContext, EntityAction[] entityActions)
        {
            CommonActionService.ProcessMultiConfirmGoToFolderAction(userContext, entityActions);
            // Completion follows the batch server call.
            OnExecutionCompleted();
        }
        private void Confirm(AbstractUserContext userContext, string actionUniqueName, string entityID)
        {
            CommonActionService.ProcessConfirmGoToFolderAction(userContext, actionUniqueName, entityID);
            // Completion follows the single-entity server call.
            OnExecutionCompleted();
        }
    }
}
