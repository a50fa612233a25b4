using System;
using System.Linq;
using DecisionsFramework.Utilities.Messaging;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Utilities;

namespace NorbeTix.UI.Actions.Interfaces
{
    /// <summary>
    /// Carries the width and height the handler now needs for the content it displays.
    /// </summary>
    public delegate void ActionLayoutResizeEvent(IActionHandler handler, int width, int height);
    /// <summary>
    /// Interface to implement for handling actions from the portal side. Implementors of this must provide a default
    /// constructor for use with the ActionRunner.
    /// </summary>
    public interface IActionHandler
    {
        /// <summary>
        /// Run the action with the individual parameters, and the context of the applicable content selection.
        /// This Handler is responsible for displaying results itself.
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="action"></param>
        /// <param name="entityID"></param>
        /// <param name="entityTypeName"></param>
        /// <param name="folderID"></param>
        void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID);

        /// <summary>
        /// Event called when execution is completed. This is brittle currently because no handler is guaranteed about 
        /// which one will be executed at a certain time.
        /// </summary>
        event Action<IActionHandler> ExecutionCompleted;

        /// <summary>
        /// Event that the handler should raise to notify of dynamic content sizes. This will evolve for better functionality.
        /// </summary>
        event ActionLayoutResizeEvent LayoutResized;

    	/// <summary>
		/// Some action handlers show an item that you can click to be directed to the results, so they give a message about what
		/// item the welcome/complete notification is. If a handler doesn't use the NotificationMessage those actions will just display
		/// the value of MessageId; if the handler has a NotificationMessage it will display the message, context.
		/// </summary>
		ActionMessage NotificationMessage { get; set; }
    }

    /// <summary>
    /// A handler that can run one action against several entities in a single call.
    /// </summary>
    public interface IMultipleActionHandler : IActionHandler
    {
        /// <summary>
        /// Takes a batch of entity action infos in place of the single entity id and type name used
        /// by the base Execute.
        /// </summary>
        void Execute(AbstractUserContext userContext, BaseActionType action, EntityActionInfo[] actionIds, string folderID);
    }
}
