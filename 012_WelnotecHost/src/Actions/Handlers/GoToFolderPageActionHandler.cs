/*
 * Opens the folder page named by the action, either in a new window or in the current view,
 * through the navigation service on the dispatcher. ExecutionCompleted and LayoutResized have
 * empty accessors, so any subscription is discarded and neither event is ever raised.
 * NotificationMessage is a plain auto-property.
 */
using System;
using NorbeTix.UI.Actions.Interfaces;
using NorbeTix.UI.LocalServices;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.SL;
using DecisionsFramework.Utilities.Messaging;
namespace Welnotec.Host.Actions.Handlers
{
    public class GoToFolderPageActionHandler : IActionHandler
    {
        public void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            // The cast throws InvalidCastException if the action is of another type.
            GoToFolderPageAction goToFolderPageAction = (GoToFolderPageAction)action;
            SilverDispatcher.Send(() =>
                {

                    if (goToFolderPageAction.InNewWindow)
                        LocalServicesHelper.NavigationService.OpenFolderInWindow(goToFolderPageAction.FolderId, goToFolderPageAction.PageName, false, new DataPair[0] { });
                    else
                        LocalServicesHelper.NavigationService.OpenFolder(goToFolderPageAction.FolderId, goToFolderPageAction.PageName, new DataPair[0] { });

                });
        }

        /// <summary>
        /// Empty add and remove accessors discard handlers, so callers never receive completion
        /// from this handler.
        /// </summary>
        public event Action<IActionHandler> ExecutionCompleted
        {
            add { }
            remove { }
        }

        public event ActionLayoutResizeEvent LayoutResized
        {
            add { }
            remove { }
        }

        public ActionMessage NotificationMessage
        {
            get;
            set;
        }
    }
}
