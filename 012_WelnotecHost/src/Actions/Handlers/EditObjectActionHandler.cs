/*
 * Opens an edit dialog for an object that is not addressed by an entity ID and reports how the
 * dialog closed. Execute stores the action in a field and starts a background thread that
 * registers an edit context. When the registration returns a non-empty ID, the thread moves to the
 * UI thread to show the dialog. The dialog's Closed event then calls either OnEditConfirmed or
 * OnEditCanceled, which subclasses may override.
 */
using System;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.SL;
using Welnotec.Host.Actions.UI;
using NorbeTix.UI.LocalServices;
using DecisionsFramework.Utilities.Messaging;
using NorbeTix.UI.Actions;

namespace Welnotec.Host.Actions.Handlers
{
    public class EditObjectActionHandler : BaseActionHandler
    {
        /// <summary>
        /// Shared by Execute, the background thread and the UI callbacks, so a second Execute
        /// before the dialog opens replaces the action those later steps read.
        /// </summary>
        private EditObjectAction editObjectAction;
        public override void Execute(AbstractUserContext userContext, DecisionsFramework.ServiceLayer.Actions.BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            // Any action that is not an EditObjectAction is ignored with no error and no
            // completion call.
            editObjectAction = action as EditObjectAction;
            if (editObjectAction != null)
            {
                SilverDispatcher.StartSafeThread<AbstractUserContext>(InitializeEditContextAsync, userContext);
            }
        }

        private void InitializeEditContextAsync(AbstractUserContext userContext)
        {
            string editContextId = NorbeTix.UI.SilverServices.CommonActionService.RegisterEditObjectActionContextID(userContext, editObjectAction.ActionUniqueName);
            // An empty or null ID ends the flow with no dialog and no cancel message.
            if (!String.IsNullOrEmpty(editContextId))
            {
                SilverDispatcher.Send(ShowEditDialog, editContextId);
            }
        }

        private void ShowEditDialog(string editContextId)
        {
            var dialog = new EditEntityDialog(GetPersistenWindowKey(editObjectAction));
            dialog.ContextID = editContextId;
            dialog.WindowTitle = String.IsNullOrEmpty(editObjectAction.Title) ? "Edit Entity" : editObjectAction.Title;
            dialog.MinWidth = editObjectAction.MinEditorWidth;
            dialog.MinHeight = editObjectAction.MinEditorHeight;
            dialog.IsReadOnly = editObjectAction.IsReadOnly;
            // Unlike the entity handlers, this one also acts on a close without confirmation,
            // through OnEditCanceled.
            dialog.Closed += (a, b) =>
                {
                    if (dialog.IsConfirmed)
                        OnEditConfirmed();
                    else
                        OnEditCanceled();
                };
            base.OnLayoutResized(420, 550);
            dialog.Show();
        }

        protected virtual void OnEditConfirmed()
        {
            base.OnExecutionCompleted();
        }

        protected virtual void OnEditCanceled()
        {
            if (editObjectAction == null) return;
            // The cancel message is built from the action, the current service context and the
            // action's ForTypeName, then sent on the actions notification bus so listeners learn
            // the edit was dropped.
            var actionMessage = ActionMessageUtils.BuildActionMessage(editObjectAction, NorbeTix.UI.SilverServices.Context, editObjectAction.ForTypeName, null, null);
            DecisionsFramework.Utilities.Messaging.NotificationBusRepository.GetBus(KnownNotificationBuses.ActionsNotificationBus).Send(actionMessage);
        }
    }
}
