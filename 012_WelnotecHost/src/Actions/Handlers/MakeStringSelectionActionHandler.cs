/*
 * Shows a dialog for picking a single string value and passes the chosen value to the server for
 * one entity or for a batch of entity actions. Both public Execute overloads send their own
 * callback into the shared dialog overload. The callback makes the service call through
 * SilverInvoker.SafeExecuteAsync and then raises OnExecutionCompleted through
 * SilverInvoker.SafeExecuteUI. A cancelled dialog raises OnExecutionCompleted at once and makes no
 * service call.
 */
using System;
using NorbeTix.UI.Actions;
using NorbeTix.UI.Actions.Interfaces;
using NorbeTix.UI.Controls;
using static NorbeTix.UI.SilverServices;
using NorbeTix.UI.Dialogs;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.Utilities.Messaging;
using Welnotec.Core.Helpers;
using Welnotec.Host.Actions.UI;

namespace Welnotec.Host.Actions.Handlers
{
    public class MakeStringSelectionActionHandler : BaseActionHandler, IMultipleActionHandler
    {
            #region IMultipleActionHandler Members
            /// <summary>
            /// Shared dialog path: selectedValue is called only when the dialog closes with OK, so
            /// the caller's callback must raise OnExecutionCompleted itself on that path.
            /// </summary>
            public void Execute(AbstractUserContext userContext, BaseActionType action, string folderID, Action<string> selectedValue)
            {
                
                // A direct cast, so any other action type throws InvalidCastException before a
                // dialog is built.
                MakeStringSelectionAction act = (MakeStringSelectionAction)action;
                
                OKCancelDialog dialog = new OKCancelDialog();
                MakeSelectionControl editor = new MakeSelectionControl();

                dialog.SetupDialog(act.Title, act.Label, act.ProcessButtonText, editor);
                dialog.IsOkButtonEnabled = true;
                


                // The editor is filled from the action's choice type, choices, current value and
                // AllowOther flag, and its SelectedValue is what OK hands back.
                editor.SetupDialog(act.SelectionType, act.Choices, act.CurrentSelection, act.AllowOther);
                
                dialog.Closed += (a, b) =>
                {
                    // DialogResult is a nullable bool, so closing the window without either button
                    // counts as cancel, the same as pressing Cancel.
                    if (dialog.DialogResult == true)
                    {
                        selectedValue(editor.SelectedValue);
                    }
                    else
                        OnExecutionCompleted();
                };
                
                OnLayoutResized(200, 200);
                dialog.Show();

            }

            #endregion

            #region IActionHandler Members
            /// <summary>
            /// Single entity path: the selected value is sent with this action's unique name and
            /// the entity ID.
            /// </summary>
            public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
            {
                Execute(userContext, action, folderID, (selectedValue) =>
                    SilverInvoker.SafeExecuteAsync(() =>
                    {
                        CommonActionService.ProcessMakeSelectionAction(userContext, ((ActionHeader)action).ActionUniqueName, entityID, selectedValue);
                        SilverInvoker.SafeExecuteUI(() =>
                        {
                            OnExecutionCompleted();
                        });
                    }));
            }
            #endregion
                        

            #region IMultipleActionHandler Members
            /// <summary>
            /// Multiple entity path: actionIds is turned into entity actions by
            /// ActionMessageUtils.GetEntityActions and sent in one ProcessMultiMakeSelectionAction
            /// call with the single chosen value.
            /// </summary>
            public void Execute(AbstractUserContext userContext, BaseActionType action, EntityActionInfo[] actionIds, string folderID)
            {
                Execute(userContext, action, folderID, (selectedValue) =>
                    SilverInvoker.SafeExecuteAsync(() =>
                    {
                        CommonActionService.ProcessMultiMakeSelectionAction(userContext, ActionMessageUtils.GetEntityActions(actionIds), selectedValue);
                        SilverInvoker.SafeExecuteUI(() =>
                        {
                            OnExecutionCompleted();
                        });
                    }));
            }
            #endregion
        }
}
