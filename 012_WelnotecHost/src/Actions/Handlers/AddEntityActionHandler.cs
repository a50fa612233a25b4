/*
 * Opens an add dialog for a new entity created inside a folder. Execute first checks that the
 * target entity is a folder and then hands off to ExecDelegate through
 * SilverInvoker.SafeExecuteAsync. ExecDelegate registers an add context with the common action
 * service, then uses SilverDispatcher.Send to build and show an EditEntityDialog on the UI thread.
 * The handler instance travels with the call so the dialog's Closed event can report completion
 * back to it.
 */
using System;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.SL;
using Welnotec.Host.Actions.UI;
using DecisionsFramework.ServiceLayer.Services.Folder;
using Welnotec.Core.Helpers;

namespace Welnotec.Host.Actions.Handlers
{
    public class AddEntityActionHandler : BaseActionHandler
    {
        public override void Execute(AbstractUserContext userContext, DecisionsFramework.ServiceLayer.Actions.BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            // Only the text before the first comma is compared, so an assembly-qualified name such
            // as "X.Folder, SomeAssembly" is checked as "X.Folder". A name that is empty or only
            // commas gives an empty array, and indexing it throws before the check runs.
            if(entityTypeName.Split(new string[]{ "," }, StringSplitOptions.RemoveEmptyEntries)[0] != typeof(Folder).FullName)
                throw new ArgumentException("this action is executed only on folder entities", "entityTypeName");
            AddEntityAction addEntityAction = (AddEntityAction)action;
            SilverInvoker.SafeExecuteAsync(ExecDelegate, userContext, addEntityAction, entityID, this);
        }

        static void ExecDelegate(AbstractUserContext userContext, AddEntityAction editObjectAction, string entityID, AddEntityActionHandler handler)
        {
            // The returned ID ties the dialog to the context registered for this action and
            // entityID, and it must exist before the dialog is built.
            string editContextId = NorbeTix.UI.SilverServices.CommonActionService.RegisterAddEntityActionContextID(userContext, editObjectAction.ActionUniqueName, entityID);
            SilverDispatcher.Send(() => SilverInvoker.SafeExecute(() =>
            {
                var dialog = new EditEntityDialog(handler.GetPersistenWindowKey(editObjectAction));
                dialog.ContextID = editContextId;
                dialog.WindowTitle = String.IsNullOrEmpty(editObjectAction.ForTypeName) ? "Add Entity" : "Add " + DecisionsFramework.StringUtils.SplitCamelCaseString(editObjectAction.ForTypeName, false);
                dialog.MinWidth = editObjectAction.MinEditorWidth;
                dialog.MinHeight = editObjectAction.MinEditorHeight;
                // Only a confirmed close reports completion, so cancelling leaves the action
                // without a completion call.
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
