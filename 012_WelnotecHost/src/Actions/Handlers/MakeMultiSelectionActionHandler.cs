/*
 * Presents the action's choices for selecting several values, either as a checked list or through
 * a general multi-selection control, depending on the action's selection type. On OK the selected
 * values go to a callback that posts them to the common action service, for one entity or for a
 * batch of entity actions. Cancel ends the action directly. Work runs on a thread started by
 * SilverDispatcher, and completion is sent back to the dispatcher.
 */
namespace Welnotec.Host.Actions.Handlers
{
    #region Namespaces

    using System;
    using System.Windows;

    using NorbeTix.UI;
    using NorbeTix.UI.Actions;
    using NorbeTix.UI.Actions.Interfaces;
    using NorbeTix.UI.Controls;
    using NorbeTix.UI.Dialogs;

    using DecisionsFramework.ServiceLayer.Actions;
    using DecisionsFramework.ServiceLayer.Actions.Common;
    using DecisionsFramework.ServiceLayer.Utilities;
    using DecisionsFramework.SL;
    using DecisionsFramework.Utilities.Messaging;
    using DecisionsFramework.Utilities.Query;

    using Welnotec.Core.Helpers;
    using Welnotec.Host.Actions.UI;
    using Welnotec.Host.Actions.UI.UserSelection;

    #endregion

    public class MakeMultiSelectionActionHandler : BaseActionHandler, IMultipleActionHandler
    {
        public void Execute(AbstractUserContext userContext, BaseActionType action, string folderID, Action<string[]> selectedValues)
        {
            var actionData = (MakeMultiSelectionAction)action;

            var dialog = new OKCancelDialog();

            // CheckList gets a checked list box that is prefilled here. Every other selection type
            // hands its prefill to MultiSelectionControl.Setup.
            if (actionData.SelectionType == MakeMultiSelectionType.CheckList)
            {
                var editor = new SelectableCheckedListBox();
                editor.ItemsSource = actionData.Choices;
                // Pre-checks each choice whose Id appears in CurrentSelection. For example,
                // choices with ids A, B and C and a current selection of [B] start with only B
                // checked. Array.IndexOf throws if CurrentSelection is null.
                foreach (var item in actionData.Choices)
                {
                    if (Array.IndexOf(actionData.CurrentSelection, item.Id) >= 0)
                    {
                        editor.SelectedItems.Add(item);
                    }
                }

                dialog.SetupDialog(actionData.Title, actionData.Label, actionData.ProcessButtonText, editor);

                dialog.Closed += (a, b) =>
                    {
                        if (dialog.DialogResult == true)
                        {
                            // Both branches hand the editor's selected values to the same
                            // callback, so the service call does not depend on which editor was
                            // shown.
                            selectedValues.Invoke(editor.GetSelectedValues());
                        }
                        else
                        {
                            this.OnExecutionCompleted();
                        }
                    };
            }
            else
            {
                var editor = new MultiSelectionControl();
                editor.Setup(actionData.SelectionType, actionData.Choices, actionData.CurrentSelection);

                dialog.SetupDialog(actionData.Title, actionData.Label, actionData.ProcessButtonText, editor);

                dialog.Closed += (a, b) =>
                {
                    if (dialog.DialogResult == true)
                    {
                        var values = editor.GetSelectedValues();
                        selectedValues.Invoke(values);
                    }
                    else
                    {
                        this.OnExecutionCompleted();
                    }
                };
            }

            this.OnLayoutResized(200, 200);
            dialog.Show();
        }

        /// <summary>
        /// Single-entity path: the selected values are processed for entityID on a thread from
        /// StartSafeThread, and completion is sent back through the dispatcher.
        /// </summary>
        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            this.Execute(userContext, action, folderID, 
                selectedValues => SilverDispatcher.StartSafeThread(() =>
                    {
                        SilverServices.CommonActionService.ProcessMakeMultiSelectionAction(userContext, action.ActionUniqueName, entityID, selectedValues);
                        SilverDispatcher.Send(this.OnExecutionCompleted);
                    }));
        }

        /// <summary>
        /// Batch path: one service call applies the selected values to all the entity actions built
        /// from actionIds.
        /// </summary>
        public void Execute(AbstractUserContext userContext, BaseActionType action, EntityActionInfo[] actionIds, string folderID)
        {
            this.Execute(userContext, action, folderID, 
                selectedValues => SilverDispatcher.StartSafeThread(() =>
                    {
                        SilverServices.CommonActionService.ProcessMultiMakeMultiSelectionAction(userContext, actionIds.GetEntityActions(), selectedValues);
                        SilverDispatcher.Send(this.OnExecutionCompleted);
                    }));
        }
    }
}
