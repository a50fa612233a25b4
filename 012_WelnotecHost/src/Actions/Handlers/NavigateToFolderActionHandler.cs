/*
 * Opens the target folder of a NavigateToFolderAction, either in a popup window or in the current
 * view, depending on the action's navigation type.
 */
using System;
using NorbeTix.UI.Controls.Layers;
using static NorbeTix.UI.SilverServices;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Utilities;
using Welnotec.Host.Actions.UI;
using Welnotec.Host.LocalServices;

namespace Welnotec.Host.Actions.Handlers
{
    public class NavigateToFolderActionHandler : BaseActionHandler
    {
        #region IActionHandler Members
        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            var navToFolderAct = (NavigateToFolderAction)action;

            // This check only catches a null action, because the direct cast above would already
            // throw for an action of another type.
            if (navToFolderAct == null) throw new ArgumentNullException("action", "NavigateToFolderAction is null");

            // Only NavigateType.Popup goes to OpenFolderInWindow. Every other navigation type
            // opens the folder in place with the same page name and parameters.
            if (navToFolderAct.NavigationType == NavigateType.Popup) NavigateToFolder.OpenFolderInWindow(navToFolderAct.FolderId, navToFolderAct.PageName, true, navToFolderAct.PageParameters);
            else NavigateToFolder.OpenFolder(navToFolderAct.FolderId, navToFolderAct.PageName, navToFolderAct.PageParameters);            
        }
        #endregion
    }
}
