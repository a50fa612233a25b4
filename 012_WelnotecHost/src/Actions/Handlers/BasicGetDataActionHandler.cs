/*
 * Generic base for actions that collect input in a dialog and act on it once the user accepts. The
 * protected Execute casts the action and creates the dialog, then lets the subclass fill it
 * through the before callback. On a true DialogResult it runs the accept callback and shows any
 * exception in an error popup. The single-entity Execute binds the entity ID into the two abstract
 * hooks, while the multiple-selection subclass binds the array of selected entities instead.
 */
using System;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.Utilities.Messaging;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Actions.Interfaces;
using DecisionsFramework;

namespace Welnotec.Host.Actions.Handlers
{
    public abstract class BasicGetDataActionHandler<TAction, TDialog> : BaseActionHandler where TAction : BaseActionType where TDialog : ISilverWindow, new()
    {
        private static Log log = new Log("BasicGetDataActionHandler");
        protected void Execute(AbstractUserContext userContext, BaseActionType action, string folderID, Action<TDialog, TAction> before, Action<TDialog, TAction> accept)
        {
            // Throws InvalidCastException when the action is not a TAction. The before callback
            // runs before Closed is hooked up and before Show, so the subclass can fully set up
            // the dialog first.
            TAction getDataAction = (TAction)action;
            TDialog dialog = new TDialog();
            before(dialog, getDataAction);
            dialog.Closed += (a, b) =>
            {
                bool? dialogResult = dialog.DialogResult;
                // Only true counts as acceptance; on false or null the accept callback does not
                // run and nothing else happens here.
                if (dialogResult.GetValueOrDefault() == true && dialogResult.HasValue) 
                {
                    try
                    {
                        accept(dialog, getDataAction);
                    }
                    catch (Exception ex)
                    {
                        // An exception from accept is logged when error logging is on, then shown
                        // with its message and stack trace. It does not propagate out of the
                        // Closed handler.
                        if (log.IsErrorEnabled) log.LogError(ex, "error invoking callback operation");
                        SilverErrorPopup error = new SilverErrorPopup
                        {
                            HasCloseButton = true,
                            Title = "GetData Action",
                            Description = "Error while accepting the data",
                            Content = string.Format("{0}\n{1}", ex.Message, ex.StackTrace)
                        };
                        error.Show();
                    }

                }
            };
            OnLayoutResized(200, 200);
            dialog.Show();
        }
        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            Execute(userContext, action, folderID, 
                (dialog, getDataAction) => BeforeShowDialog(userContext, entityID, dialog, getDataAction), 
                (dialog, getDataAction) => AfterAcceptDialog(userContext, entityID, dialog, getDataAction));
        }

        protected abstract void BeforeShowDialog(AbstractUserContext userContext, string entityID, TDialog dialog, TAction action);
        protected abstract void AfterAcceptDialog(AbstractUserContext userContext, string entityID, TDialog dialog, TAction action);
    }

    public abstract class BasicGetDataMultipleActionHandler<TAction, TDialog> : BasicGetDataActionHandler<TAction, TDialog>, IMultipleActionHandler 
        where TAction : BaseActionType 
        where TDialog : ISilverWindow, new()
    {
        private static Log log = new Log("BasicGetDataMultipleActionHandler");
        /// <summary>
        /// Virtual so subclasses can override it; by default the whole actionIds array goes to both
        /// overloaded hooks.
        /// </summary>
        public virtual void Execute(AbstractUserContext userContext, BaseActionType action, EntityActionInfo[] actionIds, string folderID)
        {
            Execute(userContext, action, folderID,
                (dialog, getDataAction) => BeforeShowDialog(userContext, actionIds, dialog, getDataAction),
                (dialog, getDataAction) => AfterAcceptDialog(userContext, actionIds, dialog, getDataAction));
        }
        protected abstract void BeforeShowDialog(AbstractUserContext userContext, EntityActionInfo[] entities, TDialog dialog, TAction action);
        protected abstract void AfterAcceptDialog(AbstractUserContext userContext, EntityActionInfo[] entities, TDialog dialog, TAction action);
    }
}
