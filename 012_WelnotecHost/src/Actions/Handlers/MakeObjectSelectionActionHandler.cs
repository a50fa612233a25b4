/*
 * Lets the user choose one object from the action's choices in an OK/Cancel dialog and sends the
 * chosen value to the common action service. It uses the same selection control and the same
 * single and batch service calls as the enum selection handler. Both public entry points go
 * through the shared dialog method, and each completes the action on the UI thread after its
 * service call.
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

    public class MakeObjectSelectionActionHandler : BaseActionHandler, IMultipleActionHandler
    {
        public void Execute(AbstractUserContext userContext, BaseActionType action, string folderID, Action<string> selectedValue)
        {
            // A direct cast, so the action must be a MakeObjectSelectionAction or this line
            // throws.
            var actionData = (MakeObjectSelectionAction)action;

            var dialog = new OKCancelDialog();
            var editor = new MakeSelectionControl();

            dialog.SetupDialog(actionData.Title, actionData.Label, actionData.ProcessButtonText, editor);
            editor.SetupDialog(actionData.SelectionType, actionData.Choices, actionData.CurrentSelection, false);

            // On OK the callback takes over completion; on cancel the action ends here, so it is
            // not completed twice.
            dialog.Closed += (a, b) =>
            {
                if (dialog.DialogResult == true)
                {
                    var stringVal = editor.SelectedValue;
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
        /// The chosen object is recorded for entityID under the action's unique name
        /// asynchronously, and completion is raised on the UI thread afterwards.
        /// </summary>
        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            this.Execute(userContext, action, folderID, 
                selectedValue => 
                    {
                        SilverInvoker.SafeExecuteAsync(() =>
                            {
                                SilverServices.CommonActionService.ProcessMakeSelectionAction(
                                    userContext, action.ActionUniqueName, entityID, selectedValue);

                                SilverInvoker.SafeExecuteUI(this.OnExecutionCompleted);
                            });
                    });
        }

        /// <summary>
        /// The same choice is applied to every entity action built from actionIds in one service
        /// call.
        /// </summary>
        public void Execute(AbstractUserContext userContext, BaseActionType action, EntityActionInfo[] actionIds, string folderID)
        {
            this.Execute(userContext, action, folderID, 
                selectedValue => 
                    {
                        SilverInvoker.SafeExecuteAsync(() =>
                        {
                            SilverServices.CommonActionService.ProcessMultiMakeSelectionAction(userContext, actionIds.GetEntityActions(), selectedValue);
                            SilverInvoker.SafeExecuteUI(this.OnExecutionCompleted);
                        });
                    });
        }
    }
}
