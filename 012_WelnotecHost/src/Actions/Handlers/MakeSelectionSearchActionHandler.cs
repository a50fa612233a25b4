/*
 * Lets the user search for a value and select it in a fixed-size OK/Cancel dialog, then sends the
 * selection to the common action service. The dialog method takes a callback, and the two Execute
 * overloads supply it: one processes the selection for a single entity, the other for a batch of
 * entity actions. Both complete the action on the UI thread.
 */
namespace Welnotec.Host.Actions.Handlers
{
    using System;

    using NorbeTix.UI;
    using NorbeTix.UI.Actions;
    using NorbeTix.UI.Actions.Interfaces;
    using NorbeTix.UI.Dialogs;

    using DecisionsFramework.ServiceLayer.Actions;
    using DecisionsFramework.ServiceLayer.Actions.Common;
    using DecisionsFramework.ServiceLayer.Utilities;
    using DecisionsFramework.Utilities.Messaging;
    using DecisionsFramework.Utilities.Query;

    using Welnotec.Core.Helpers;
    using Welnotec.Host.Actions.UI.UserSelection;

    public class MakeSelectionSearchActionHandler : BaseActionHandler, IMultipleActionHandler
    {
        public void Execute(AbstractUserContext userContext, BaseActionType action, string folderID, Action<string> selectedValue)
        {
            var actionData = (MakeSelectionSearchAction)action;
            var editor = new SearchAndSelectControl();
            var dialog = new OKCancelDialog();

            dialog.SetupDialog(actionData.Title, actionData.Label, actionData.ProcessButtonText, editor);
            // The search control receives the user context along with the action data it is set up
            // from.
            editor.SetupDialog(userContext, actionData);

            // The dialog size is set explicitly here, unlike the other selection handlers.
            dialog.Height = 340;
            dialog.Width = 230;

            dialog.Closed += (a, b) =>
            {
                if (dialog.DialogResult == true)
                {
                    // The editor's GetSelection result is passed to the callback unchanged.
                    var stringVal = editor.GetSelection();
                    selectedValue.Invoke(stringVal);
                }
                else
                {
                    this.OnExecutionCompleted();
                }
            };

            this.OnLayoutResized(200, 200);
            dialog.Show();
        }

        /// <summary>
        /// Single-entity path: the service records the search selection for entityID
        /// asynchronously, then completion is raised on the UI thread.
        /// </summary>
        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            this.Execute(userContext, action, folderID, 
                selectedValue =>
                    {
                        SilverInvoker.SafeExecuteAsync(() =>
                            {
                                SilverServices.CommonActionService.ProcessMakeSelectionSearchAction(userContext, action.ActionUniqueName, entityID, selectedValue);
                                SilverInvoker.SafeExecuteUI(this.OnExecutionCompleted);
                            });
                    });
        }

        /// <summary>
        /// Batch path: the selection goes to the service with all entity actions built from
        /// actionIds in one call.
        /// </summary>
        public void Execute(AbstractUserContext userContext, BaseActionType action, EntityActionInfo[] actionIds, string folderID)
        {
            this.Execute(userContext, action, folderID, 
                selectedValue =>
                    {
                        SilverInvoker.SafeExecuteAsync(() =>
                            {
                                SilverServices.CommonActionService.ProcessMultiMakeSelectionSearchAction(userContext, actionIds.GetEntityActions(), selectedValue);
                                SilverInvoker.SafeExecuteUI(this.OnExecutionCompleted);
                            });
                    });
        }
    }
}
