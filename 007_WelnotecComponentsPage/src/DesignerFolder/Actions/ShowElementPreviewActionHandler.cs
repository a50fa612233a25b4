/*
 * Action handler that opens an ElementPreviewer for the entity id and reports completion at once.
 * Completion subscribers are kept in a delegate field updated without locks; LayoutResized accepts
 * and discards subscribers, and the two properties only store values for callers.
 */
using System;
using NorbeTix.UI.Actions.Interfaces;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.Utilities.Messaging;

namespace Welnotec.Components.Page.DesignerFolder.Actions
{
    public class ShowElementPreviewActionHandler : IActionHandler
    {
        private Action<IActionHandler> _actionComplete;
        
        private ActionMessage _notificationMessage;
        
        private bool _executeInNewWindow;

        #region IActionHandler Members

        /// <summary>
        /// Only entityId is used; an empty or whitespace id makes the ElementPreviewer constructor
        /// throw before anything is shown. Completion is raised right after Show returns, without
        /// waiting for the window to close.
        /// </summary>
        public void Execute(AbstractUserContext userContext, BaseActionType action, string entityId, string entityTypeName, string folderId)
        {
            //perform action
            ElementPreviewer editDisplay = new ElementPreviewer(entityId);
            editDisplay.Show();
            if (this._actionComplete != null)
                this._actionComplete(this);
        }

        public event Action<IActionHandler> ExecutionCompleted
        {
            add
            {
                // Compare-and-swap loop: combine onto the delegate last read and store the result
                // only if the field still holds that delegate; if another thread changed it
                // meanwhile, CompareExchange returns the new value and the loop retries with it.
                Action<IActionHandler> action;
                Action<IActionHandler> target = this._actionComplete;
                do
                {
                    action = target;
                    target = System.Threading.Interlocked.CompareExchange<Action<IActionHandler>>(
                        ref this._actionComplete, (Action<IActionHandler>)System.Delegate.Combine(action, value), target);
                }
                while (target != action);
            }
            remove
            {
                // Same retry loop as add, using Delegate.Remove; removing a handler that was never
                // added leaves the field unchanged.
                Action<IActionHandler> action;
                Action<IActionHandler> target = this._actionComplete;
                do
                {
                    action = target;
                    target = System.Threading.Interlocked.CompareExchange<Action<IActionHandler>>(
                        ref this._actionComplete, (Action<IActionHandler>)System.Delegate.Remove(action, value), target);
                }
                while (target != action);
            }
        }

        /// <summary>
        /// Subscriptions are discarded, so this event is never raised.
        /// </summary>
        public event ActionLayoutResizeEvent LayoutResized
        {
            //we need to add and remove these so our compiler doesn't complain
            //when nothing subscribes to this event
            add 
            { 
                //nothing
            }
            remove
            { 
                //nothing
            }
        }

        public ActionMessage NotificationMessage
        {
            get { return _notificationMessage; }
            set { _notificationMessage = value; }
        }

        public bool ExecuteInNewWindow
        {
            get { return _executeInNewWindow; }
            set { _executeInNewWindow = value; }
        }

        #endregion
    }
}
