/*
 * Shows a modal OK/Cancel dialog that hosts a folder-entity browse/search control, set up from the
 * action's pick and invoked entity types, and passes the chosen value to a pick service call. Both
 * entity-based Execute overloads route through the callback overload. Their callbacks run the
 * service call off the UI thread and then report completion back on the UI thread. Cancelling
 * reports completion straight away.
 */
using System;
using NorbeTix.UI.Actions.Interfaces;
using DecisionsFramework.ServiceLayer.Actions;
using Welnotec.Host.Actions.UI;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.Controls;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer.Actions.Common;
using static NorbeTix.UI.SilverServices;
using DecisionsFramework.Utilities.Messaging;
using NorbeTix.UI.Actions;
using Welnotec.Core.Helpers;

namespace Welnotec.Host.Actions.Handlers
{
    public class FolderEntityBrowseSearchHandler : BaseActionHandler, IMultipleActionHandler
    {
        public void Execute(AbstractUserContext userContext, BaseActionType action, string folderID, Action<FolderEntityData> callback)
        {
            // The cast throws InvalidCastException if the action is of another type.
            FolderEntityBrowseSearchAction act = (FolderEntityBrowseSearchAction)action;
            OKCancelDialog dialog = new OKCancelDialog();
            FolderEntityBrowseSearchControl editor = new FolderEntityBrowseSearchControl();

            editor.Setup(userContext,
                act.EntityData.PickEntityType,
                act.EntityData.PickEntityExtensionType,
                act.EntityData.InvokedEntityType,
                act.EntityData.InvokedEntityExtensionType);

            dialog.SetupDialog(
                act.Name,
                null,
                editor
                );

            // On OK the callback becomes responsible for calling OnExecutionCompleted. Any other
            // result, including a null DialogResult, completes here with no service call.
            dialog.Closed += (a, b) =>
            {
                if (dialog.DialogResult == true)
                {
                    callback(editor.GetAnswer());
                }
                else
                    OnExecutionCompleted();
            };

            // A 200 by 300 layout size is reported before the dialog is shown.
            OnLayoutResized(200, 300);
            dialog.Show();
        }

        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            Execute(userContext, action, folderID, (FolderEntityData data) =>
                SilverInvoker.SafeExecuteAsync(() =>
                    {
                        // Runs inside SafeExecuteAsync, so the blocking service call stays off the
                        // UI thread.
                        CommonActionService.PickEntity(userContext, action.ActionUniqueName, entityID, data);
                        // Completion is marshalled back to the UI thread and is raised only after
                        // PickEntity returns.
                        SilverInvoker.SafeExecuteUI(OnExecutionCompleted);
                    }));
        }

        public void Execute(AbstractUserContext userContext, BaseActionType action, EntityActionInfo[] actionIds, string folderID)
        {
            Execute(userContext, action, folderID, (FolderEntityData data) =>
                SilverInvoker.SafeExecuteAsync(() =>
                    {
                        // The same answer is applied to every entity action converted from
                        // actionIds, in one batch call.
                        CommonActionService.MultiPickEntity(userContext, ActionMessageUtils.GetEntityActions(actionIds), data);
                        SilverInvoker.SafeExecuteUI(OnExecutionCompleted);
                    }));
        }
    }
}
