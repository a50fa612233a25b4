/*
 * Opens an edit dialog for an existing entity. Execute casts the action and passes it to
 * ExecDelegate through SilverInvoker.SafeExecuteAsync. ExecDelegate registers an edit context for
 * the action and entityID, then builds the EditEntityDialog on the UI thread through
 * SilverDispatcher.Send. The read-only flag comes from the action, and the handler's completion
 * runs only after a confirmed close.
 */
using System;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.SL;
using Welnotec.Host.Actions.UI;
using Welnotec.Core.Helpers;

namespace Welnotec.Host.Actions.Handlers
{
    public class EditEntityActionHandler : BaseActionHandler
    {
        public override void Execute(AbstractUserContext userContext, DecisionsFramework.ServiceLayer.Actions.BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            // A direct cast, so any other action type throws InvalidCastException here rather than
            // being ignored.
            EditEntityAction editEntityAction = (EditEntityAction)action;
            SilverInvoker.SafeExecuteAsync(ExecDelegate, userContext, editEntityAction, entityID, this);

        }

        static void ExecDelegate(AbstractUserContext userContext, EditEntityAction editObjectAction, string entityID, EditEntityActionHandler handler)
        {
            // Registration happens before any UI is built, so the dialog always gets a context ID
            // for this entity.
            string editContextId = NorbeTix.UI.SilverServices.CommonActionService.RegisterEditEntityActionContextID(userContext, editObjectAction.ActionUniqueName, entityID);
            SilverDispatcher.Send(() => SilverInvoker.SafeExecute(() =>
            {
                var dialog = new EditEntityDialog(handler.GetPersistenWindowKey(editObjectAction));
                dialog.ContextID = editContextId;
                dialog.WindowTitle = String.IsNullOrEmpty(editObjectAction.ForTypeName) ? "Edit Entity" : "Edit " + DecisionsFramework.StringUtils.SplitCamelCaseString(editObjectAction.ForTypeName, false);
                dialog.MinWidth = editObjectAction.MinEditorWidth;
                dialog.MinHeight = editObjectAction.MinEditorHeight;
                // A read-only action opens the same dialog, with editing turned off.
                dialog.IsReadOnly = editObjectAction.IsReadOnly;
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
