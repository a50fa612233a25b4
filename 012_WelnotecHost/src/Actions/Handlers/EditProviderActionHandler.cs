/*
 * Opens an edit dialog for a provider's settings. Execute casts the action and runs ExecDelegate
 * through SilverInvoker.SafeExecuteAsync. ExecDelegate registers an edit context keyed only by the
 * action's unique name, then builds and shows the dialog on the UI thread. Completion is reported
 * only when the user confirms.
 */
using System;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.SL;
using Welnotec.Host.Actions.UI;
using Welnotec.Core.Helpers;

namespace Welnotec.Host.Actions.Handlers
{
    public class EditProviderActionHandler : BaseActionHandler
    {
        public override void Execute(AbstractUserContext userContext, DecisionsFramework.ServiceLayer.Actions.BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            EditProviderAction editObjectAction = (EditProviderAction)action;
            // The entityID is not passed on, because the context is registered per action, not per
            // entity.
            SilverInvoker.SafeExecuteAsync(ExecDelegate, userContext, editObjectAction, this);
        }

        static void ExecDelegate(AbstractUserContext userContext, EditProviderAction editObjectAction, EditProviderActionHandler handler)
        {
            string editContextId = NorbeTix.UI.SilverServices.CommonActionService.RegisterEditProviderActionContextID(userContext, editObjectAction.ActionUniqueName);
            SilverDispatcher.Send(() => SilverInvoker.SafeExecute(() =>
            {
                var dialog = new EditEntityDialog(handler.GetPersistenWindowKey(editObjectAction));
                dialog.ContextID = editContextId;
                // With Category "Mail" and Name "Settings" the title is "Mail Settings". With an
                // empty or null Category it is just "Settings".
                dialog.WindowTitle = !String.IsNullOrEmpty(editObjectAction.Category) ? String.Format("{0} {1}",editObjectAction.Category,editObjectAction.Name) : editObjectAction.Name;
                dialog.MinWidth = editObjectAction.MinEditorWidth;
                dialog.MinHeight = editObjectAction.MinEditorHeight;
                dialog.Closed += (a, b) =>
                {
                    if (dialog.IsConfirmed)
                        handler.OnExecutionCompleted();
                };
                handler.OnLayoutResized(420, 550);
                dialog.Show();
            }));
        }
    }
}
