using System;
using NorbeTix.UI.Actions.Interfaces;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.Utilities.Messaging;

namespace Welnotec.Host.Actions.Handlers
{
    /// <summary>
    /// Base of the portal's action handlers. ActionHelper creates a handler from the type named by
    /// the action's SilverLightActionHandler.ClassName, subscribes to its events and calls Execute;
    /// the handler reports back through OnExecutionCompleted and OnLayoutResized.
    /// </summary>
    public abstract class BaseActionHandler : IActionHandler
    {
        public abstract void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID);

        public event Action<IActionHandler> ExecutionCompleted;

        public event ActionLayoutResizeEvent LayoutResized;

        public ActionMessage NotificationMessage { get; set; }

        /// <summary>
        /// Raises ExecutionCompleted with this handler.
        /// </summary>
        protected virtual void OnExecutionCompleted()
        {
            Action<IActionHandler> handler = this.ExecutionCompleted;
            if (handler != null)
                handler(this);
        }

        /// <summary>
        /// Tells the listeners the size the handler's content now needs.
        /// </summary>
        protected virtual void OnLayoutResized(int width, int height)
        {
            ActionLayoutResizeEvent handler = this.LayoutResized;
            if (handler != null)
                handler(this, width, height);
        }

        /// <summary>
        /// The key a handler's window keeps its size under: one per handler type and action, so
        /// each action's editor reopens at the size it was left.
        /// </summary>
        internal string GetPersistenWindowKey(BaseActionType action)
        {
            string actionName = action == null ? null : (action.ActionUniqueName ?? action.Name);
            return string.Format("{0}|{1}", this.GetType().FullName, actionName);
        }
    }
}
