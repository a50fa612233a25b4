/*
 * Shows an approve/reject dialog for one entity or for several, then passes the user's choice and
 * any entered notes to CommonActionService. Both public Execute overloads go through the shared
 * dialog method. Each hands it two callbacks that give the matching service-call method to
 * SilverInvoker.SafeExecuteAsync. Those methods call OnExecutionCompleted through
 * SilverInvoker.SafeExecuteUI once the service call returns. The OK button approves and the Cancel
 * button rejects. Completion is therefore signalled after the service call, or straight away when
 * the dialog closes with no result.
 */
using System;
using System.Collections.Generic;
using DecisionsFramework.ServiceLayer.Actions.Common;
using NorbeTix.UI.Actions.Interfaces;
using DecisionsFramework.ServiceLayer.Services.Folder;
using Welnotec.Core.Helpers;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer.Actions;
using Welnotec.Host.Actions.UI;
using NorbeTix.UI.Actions;
using DecisionsFramework.Utilities.Messaging;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.Controls;
using static NorbeTix.UI.SilverServices;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;

namespace Welnotec.Host.Actions.Handlers
{
    public class ApproveRejectActionHandler : BaseActionHandler, IMultipleActionHandler
    {
        /// <summary>
        /// The caller decides what approve and reject do, so one dialog serves both single and
        /// multiple selections. The cast below throws InvalidCastException when the action is not
        /// an ApproveRejectAction.
        /// </summary>
        public void Execute(AbstractUserContext userContext, BaseActionType action, string folderID, Action<string> approve, Action<string> reject)
        {
            ApproveRejectAction approveRejectAction = (ApproveRejectAction) action;
            OKCancelDialog dialog = new OKCancelDialog();
            // The Closed handler captures the editor so it can read the notes after the dialog has
            // closed.
            ApproveRejectEditor editor = new ApproveRejectEditor
            {
                NeedNotes = approveRejectAction.AskForNotes, 
                ConfirmText = approveRejectAction.Label, 
                RequireApproveNotes = approveRejectAction.RequireApproveNotes, 
                RequireRejectNotes = approveRejectAction.RequireRejectNotes
            };
            dialog.DialogContent = editor;
            // The OK and Cancel buttons are relabelled with the approve and reject labels, so
            // pressing Cancel is a rejection, not a dismissal.
            dialog.OKButtonText = approveRejectAction.ApproveButtonLabel;
            dialog.CancelButtonText = approveRejectAction.RejectButtonLabel;
            dialog.WindowTitle = approveRejectAction.Title;
            
            
            // A true DialogResult calls approve and false calls reject, each with the editor's
            // notes. Null, meaning closed without either button, skips both and only completes the
            // action.
            dialog.Closed += delegate
            {
                bool? dialogResult = dialog.DialogResult;
                if (dialogResult.HasValue)
                {
                    dialogResult = dialog.DialogResult;
                    if ((dialogResult.GetValueOrDefault() == true) && dialogResult.HasValue)
                    {
                        approve(editor.Notes);
                    }
                    else
                    {
                        reject(editor.Notes);
                    }
                }
                else
                    OnExecutionCompleted();
            };
            OnLayoutResized(200, 200);
            dialog.Show();
        }

        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            // Binds the action's unique name and the entity ID into the callbacks, so the notes
            // are the only value supplied when the dialog closes.
            Execute(userContext, action, folderID, notes => SilverInvoker.SafeExecuteAsync<AbstractUserContext, string, string, string>(Approve, userContext, action.ActionUniqueName, entityID, notes),
                notes => SilverInvoker.SafeExecuteAsync<AbstractUserContext, string, string, string>(Reject, userContext, action.ActionUniqueName, entityID, notes));
        }

        public void Execute(AbstractUserContext userContext, BaseActionType action, EntityActionInfo[] actionIds, string folderID)
        {
            List<string> ids = new List<string>();
            foreach (var entityActionInfo in actionIds)
            {
                ids.Add(entityActionInfo.EntityID);
            }
            // The entity actions are built once, before the dialog opens, and whichever of
            // MultiApprove or MultiReject runs receives this same array.
            EntityAction[] entityActions = ActionMessageUtils.GetEntityActions(actionIds);
            Execute(userContext, action, folderID, notes => SilverInvoker.SafeExecuteAsync<AbstractUserContext, EntityAction[], string>(MultiApprove, userContext, entityActions, notes),
                notes => SilverInvoker.SafeExecuteAsync<AbstractUserContext, EntityAction[], string>(MultiReject, userContext, entityActions, notes));
        }
        
        /// <summary>
        /// Reject, MultiApprove and MultiReject follow the same pattern: call the service, then
        /// send the completion notice through SafeExecuteUI.
        /// </summary>
        private void Approve(AbstractUserContext userContext, string actionUniqueName, string entityID, string notes)
        {
            CommonActionService.ProcessApproveAction(userContext, actionUniqueName, entityID, notes);
            SilverInvoker.SafeExecuteUI(OnExecutionCompleted);
        }

        private void Reject(AbstractUserContext userContext, string actionUniqueName, string entityID, string notes)
        {
            CommonActionService.ProcessRejectAction(userContext, actionUniqueName, entityID, notes);
            SilverInvoker.SafeExecuteUI(OnExecutionCompleted);
        }
        private void MultiApprove(AbstractUserContext userContext, EntityAction[] entityActions, string notes)
        {
            CommonActionService.ProcessMultiApproveAction(userContext, entityActions, notes);
            SilverInvoker.SafeExecuteUI(OnExecutionCompleted);
        }

        private void MultiReject(AbstractUserContext userContext, EntityAction[] entityActions, string notes)
        {
            CommonActionService.ProcessMultiRejectAction(userContext, entityActions, notes);
            SilverInvoker.SafeExecuteUI(OnExecutionCompleted);
        }
    }
}
