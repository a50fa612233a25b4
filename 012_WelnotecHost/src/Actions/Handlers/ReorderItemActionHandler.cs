/*
 * Lets the user reorder items in a resizable OK/Cancel dialog and saves the new order through the
 * common action service. A shared Execute overload shows the dialog and calls back only when the
 * user confirms. The single-entity overload sends the order with the entity id. The multi-entity
 * overload sends it with the list of selected entity actions. Both run the service call off the UI
 * thread and then raise OnExecutionCompleted on the UI thread.
 */
using System;
using NorbeTix.UI.Actions.Interfaces;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using NorbeTix.UI.Dialogs;
using Welnotec.Host.Actions.UI;
using System.Windows;
using System.ServiceModel;
using DecisionsFramework.Utilities.Messaging;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.ServiceCatalog;
using Welnotec.Core.Helpers;
using NorbeTix.UI.Actions;

namespace Welnotec.Host.Actions.Handlers
{
    public class ReorderItemActionHandler : BaseActionHandler,
        IMultipleActionHandler
    {
        /// <summary>
        /// Holds the control of the most recently opened dialog. The Closed handler reads its data
        /// from this field.
        /// </summary>
        private ReorderItemControl reorderItemControl;

        /// <summary>
        /// Throws InvalidCastException from the direct cast if the action is not a
        /// ReorderItemAction. The callback receives the control's data when the dialog closes.
        /// </summary>
        public void Execute(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, BaseActionType action, string folderID, Action<ReorderItemKeyValuePair[]> callback)
        {
            ReorderItemAction reorderItem = (ReorderItemAction)action;
            OKCancelDialog dialog = new OKCancelDialog();
            reorderItemControl = new ReorderItemControl()
            {
                MinWidth = 300,
                MinHeight = 100
            };
            dialog.CanResize = true;
            // A null ReorderItemData leaves the control with whatever data it starts with.
            if (reorderItem.ReorderItemData != null)
                reorderItemControl.ReorderItemData = reorderItem.ReorderItemData;
            dialog.SetupDialog(reorderItem.Name, null, reorderItemControl);
            dialog.Closed += (a, b) =>
            {
                // DialogResult is a nullable bool, so Cancel and a close without a result both
                // skip the callback and nothing is saved.
                if (dialog.DialogResult == true)
                {
                    var reorderedItems = reorderItemControl.ReorderItemData;
                    callback(reorderedItems);
                }
            };
            dialog.Show();
        }

        public override void Execute(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            // Passes the action's unique name and the entity id with the reordered items.
            // Completion is signalled only after the service call returns.
            Execute(userContext, action, folderID, (reorderedItems) => 
                    SilverInvoker.SafeExecuteAsync(() =>
                    {
                        NorbeTix.UI.SilverServices.CommonActionService.ReorderItems(userContext, action.ActionUniqueName, entityID, reorderedItems);
                        SilverInvoker.SafeExecuteUI(OnExecutionCompleted);
                    })
                );
        }

        public void Execute(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, BaseActionType action, EntityActionInfo[] actionIds, string folderID)
        {
            // actionIds are turned into entity actions for MultiReorderItems, which receives one
            // reordered list for all of them.
            Execute(userContext, action, folderID, (reorderedItems) => 
                    SilverInvoker.SafeExecuteAsync(() =>
                    {
                        NorbeTix.UI.SilverServices.CommonActionService.MultiReorderItems(userContext, actionIds.GetEntityActions(), reorderedItems);
                        SilverInvoker.SafeExecuteUI(OnExecutionCompleted);
                    })
                );
        }
    }
}
