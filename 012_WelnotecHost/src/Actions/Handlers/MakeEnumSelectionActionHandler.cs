/*
 * Lets the user pick one value from the action's choices in an OK/Cancel dialog and posts the pick
 * to the common action service. Both entry points share the dialog method and pass it a callback.
 * The callback sends the value either for one entity or for a batch of entity actions, and then
 * raises completion on the UI thread.
 */
namespace Welnotec.Host.Actions.Handlers
{
    #region Namespaces

    using System;

    using NorbeTix.UI;
    using NorbeTix.UI.Actions;
    using NorbeTix.UI.Actions.Interfaces;
    using NorbeTix.UI.Controls;
    using NorbeTix.UI.Dialogs;

    using DecisionsFramework.ServiceLayer.Actions;
    using DecisionsFramework.ServiceLayer.Actions.Common;
    using DecisionsFramework.ServiceLayer.Utilities;
    using DecisionsFramework.Utilities.Messaging;
    using DecisionsFramework.Utilities.Query;

    using Welnotec.Core.Helpers;
    using Welnotec.Host.Actions.UI;

    #endregion

    public class MakeEnumSelectionActionHandler : BaseActionHandler, IMultipleActionHandler
    {
        /// <summary>
        /// On OK the callback is invoked and becomes responsible for raising OnExecutionCompleted.
        /// On cancel the method raises it itself, so exactly one path ends the action.
        /// </summary>
        public void Execute(AbstractUserContext userContext, BaseActionType action, string folderID, Action<string> selectedValue)
        {
            var actionData = (MakeEnumSelectionAction)action;

            var dialog = new OKCancelDialog();
            var editor = new MakeSelectionControl();

            dialog.SetupDialog(actionData.Title, actionData.Label, actionData.ProcessButtonText, editor);
            // The final false is passed through to the selection control unchanged.
            editor.SetupDialog(actionData.SelectionType, actionData.Choices, actionData.CurrentSelection, false);

            dialog.Closed += (a, b) =>
                {
                    if (dialog.DialogResult == true)
                    {
                        // The value is passed as the control's SelectedValue string, with no
                        // conversion or check here.
                        selectedValue.Invoke(editor.SelectedValue);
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
        /// Single-entity path: the selection is processed for entityID under the action's unique
        /// name, off the UI thread.
        /// </summary>
        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            this.Execute(userContext, action, folderID, 
                selectedValue => SilverInvoker.SafeExecuteAsync(() =>
                    {
                        SilverServices.CommonActionService.ProcessMakeSelectionAction(userContext, action.ActionUniqueName, entityID, selectedValue);
                        SilverInvoker.SafeExecuteUI(this.OnExecutionCompleted);
                    }));
        }

        /// <summary>
        /// Multi-entity path: the same selection is applied to every entity action built from
        /// actionIds in one service call.
        /// </summary>
        public void Execute(AbstractUserContext userContext, BaseActionType action, EntityActionInfo[] actionIds, string folderID)
        {
            this.Execute(userContext, action, folderID, 
                selectedValue => SilverInvoker.SafeExecuteAsync(() =>
                    {
                        SilverServices.CommonActionService.ProcessMultiMakeSelectionAction(userContext, actionIds.GetEntityActions(), selectedValue);
                        SilverInvoker.SafeExecuteUI(this.OnExecutionCompleted);
                    }));
        }
    }
}
