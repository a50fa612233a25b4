/*
 * Shows an accounts picker in an OK/Cancel dialog, working in one of two modes chosen by the
 * action's GroupID. Without a group, a Closed handler passes the chosen accounts to the callback
 * on OK, and the public Execute overloads send them to the common action service for one entity or
 * many, then call OnExecutionCompleted. With a group, the picker is loaded from that group in the
 * background, and each add or remove immediately changes group membership through the account
 * service. No Closed handler is attached in that mode, so the callback is not invoked. The picker
 * and the group id live in fields shared with the event handlers.
 */
using System;
using System.Linq;
using DecisionsFramework.ServiceLayer.Actions;
using NorbeTix.UI.Actions.Interfaces;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer.Actions.Common;
using NorbeTix.UI;
using Welnotec.Editors.Controls;
using NorbeTix.UI.Dialogs;
using Welnotec.Core.Helpers;
using DecisionsFramework.ServiceLayer.Services.Accounts;
using DecisionsFramework.SL;
using DecisionsFramework.Utilities.Messaging;
using NorbeTix.UI.Actions;

namespace Welnotec.Host.Actions.Handlers
{
    public class PickAccountsActionHandler : BaseActionHandler, IMultipleActionHandler
    {
        /// <summary>
        /// Both fields are set on each Execute call, and the event handlers read currentGroupID, so
        /// a later call changes the group they act on.
        /// </summary>
        private AccountsPickerControl pickAccounts;
        private string currentGroupID;
        public void Execute(AbstractUserContext userContext, BaseActionType action, string folderID, Action<Account[]> callback)
        {
            SelectAccountsAction pickAccountsAction = (SelectAccountsAction)action;

            OKCancelDialog dialog = new OKCancelDialog();
            pickAccounts = new AccountsPickerControl()
            {
                MinWidth = 300,
                MinHeight = 100
            };
            dialog.CanResize = true;
            // Preset accounts are shown only when the action supplies them.
            if (pickAccountsAction.Accounts != null)
                pickAccounts.Accounts = pickAccountsAction.Accounts;
            dialog.SetupDialog(pickAccountsAction.Name, null, pickAccounts);
            if (string.IsNullOrWhiteSpace(pickAccountsAction.GroupID))
                dialog.Closed += (a, b) =>
                {
                    if (dialog.DialogResult == true)
                    {
                        Account[] accounts = pickAccounts.Accounts;
                        callback.Invoke(accounts);
                    }
                };
            else
            {
                //If group id has data load group accounts into picker.
                string groupID = pickAccountsAction.GroupID;
                SilverDispatcher.StartThread(() =>
                {
                    // Fetches at most 100 of the group's accounts, with an empty search text, off
                    // the UI thread.
                    var accounts = SilverServices.GroupService.GetLimitedAccountsForGroup(SilverServices.Context, groupID, "", 100);
                    SilverDispatcher.Send(() =>
                    {
                        pickAccounts.Accounts = accounts;
                        // Fewer than 100 means the whole group fit, so search is hidden; exactly
                        // 100 may mean more exist, so search is shown. For example, 42 accounts
                        // returned hides search, and 100 shows it.
                        if (accounts.Count() < 100)
                            pickAccounts.ShowSearch = false;
                        else
                            pickAccounts.ShowSearch = true;
                    });
                });
                // The group id is set right after the load starts, and the add and remove handlers
                // are wired before the dialog is shown.
                pickAccounts.GroupID = pickAccountsAction.GroupID;
                currentGroupID = pickAccountsAction.GroupID;
                pickAccounts.OnItemAdded += new EventHandler<EventArgs>(pickAccounts_OnAdd);
                pickAccounts.OnItemRemoved += new EventHandler<EventArgs>(pickAccounts_OnRemove);
            }
            dialog.Show();
        }

        void pickAccounts_OnRemove(object sender, EventArgs e)
        {
            // The picker passes the removed account as the sender; any other sender is ignored.
            Account account = sender as Account;
            if (account != null)
            {
                SilverDispatcher.StartThread(() =>
                {
                    // The removal runs on a background thread with the shared service context, not
                    // with the userContext given to Execute.
                    SilverServices.AccountService.RemoveAccountFromGroup(SilverServices.Context, account.AccountID, currentGroupID);
                });
            }
        }

        void pickAccounts_OnAdd(object sender, EventArgs e)
        {
            Account account = sender as Account;
            if (account != null)
            {
                SilverDispatcher.StartThread(() =>
                {
                    SilverServices.AccountService.AddAccountToGroups(SilverServices.Context, account.AccountID, new string[] { currentGroupID });
                });
            }
        }

        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            // Single-entity path: the picked accounts are sent for this action and entity on an
            // async worker, then completion is signalled on the UI thread.
            Execute(userContext, action, folderID, (accounts) => SilverInvoker.SafeExecuteAsync(() =>
            {
                SilverServices.CommonActionService.PickAccounts(userContext, action.ActionUniqueName, entityID, accounts);
                SilverInvoker.SafeExecuteUI(OnExecutionCompleted);
            }));
        }

        public void Execute(AbstractUserContext userContext, BaseActionType action, EntityActionInfo[] actionIds, string folderID)
        {
            Execute(userContext, action, folderID, (accounts) => SilverInvoker.SafeExecuteAsync(() =>
            {
                // Multi-entity path: the action infos are converted to entity actions, and the
                // same accounts are applied to all of them in one call.
                SilverServices.CommonActionService.MultiPickAccounts(userContext, ActionMessageUtils.GetEntityActions(actionIds), accounts);
                SilverInvoker.SafeExecuteUI(OnExecutionCompleted);
            }));
        }
    }
}
