/*
 * Shows a groups picker in an OK/Cancel dialog and, when the dialog closes with OK, passes the
 * chosen groups to a callback. The single-entity Execute sends them for one action and entity, and
 * the multi-entity Execute sends them for a set of entity actions. Both run the service call
 * asynchronously, then call OnExecutionCompleted on the UI thread.
 */
using System;
using DecisionsFramework.ServiceLayer.Actions;
using NorbeTix.UI.Actions.Interfaces;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer.Actions.Common;
using NorbeTix.UI;
using NorbeTix.UI.Dialogs;
using Welnotec.Editors.Controls;
using DecisionsFramework.ServiceLayer.Services.Accounts;
using Welnotec.Core.Helpers;
using DecisionsFramework.Utilities.Messaging;
using NorbeTix.UI.Actions;

namespace Welnotec.Host.Actions.Handlers
{
    public class PickGroupsActionHandler : BaseActionHandler, IMultipleActionHandler
    {
        private GroupsPickerControl pickGroups;
        public void Execute(AbstractUserContext userContext, BaseActionType action, string folderID, Action<Group[]> callback)
        {
            SelectGroupsAction pickGroupsAction = (SelectGroupsAction)action;

            OKCancelDialog dialog = new OKCancelDialog();
            dialog.CanResize = true;
            // The action's Filters go to the picker as they stand; preset groups are applied only
            // when the action has some.
            pickGroups = new GroupsPickerControl
            {
                Filters = pickGroupsAction.Filters,
                MinWidth = 300,
                MinHeight = 100
            };
            if (pickGroupsAction.Groups != null)
                pickGroups.Groups = pickGroupsAction.Groups;
            dialog.SetupDialog(pickGroupsAction.Name, null, pickGroups);
            // The result is read after the dialog closes and must be an explicit true, so a null
            // or false result skips the callback.
            dialog.Closed += (a, b) =>
            {
                if (dialog.DialogResult == true)
                {
                    // The picker's groups are read at close time, so selections changed in the
                    // dialog are included.
                    Group[] groups = pickGroups.Groups;
                    callback.Invoke(groups);
                }
            };

            dialog.Show();
        }

        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            Execute(userContext, action, folderID, (grp) => SilverInvoker.SafeExecuteAsync(() =>
            {
                NorbeTix.UI.SilverServices.CommonActionService.PickGroups(userContext, action.ActionUniqueName, entityID, grp);
                SilverInvoker.SafeExecuteUI(OnExecutionCompleted);
            }));
        }

        public void Execute(AbstractUserContext userContext, BaseActionType action, EntityActionInfo[] actionIds, string folderID)
        {
            Execute(userContext, action, folderID, (grp) => SilverInvoker.SafeExecuteAsync(() =>
            {
                NorbeTix.UI.SilverServices.CommonActionService.MultiPickGroups(userContext, ActionMessageUtils.GetEntityActions(actionIds), grp);
                SilverInvoker.SafeExecuteUI(OnExecutionCompleted);
            }));
        }
    }
}
