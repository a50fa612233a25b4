/*
 * Shows two files side by side in a resizable, maximizable window. The files and their header
 * texts come from a ViewTwoFilesAction, and the window is titled with the action's name.
 */
using NorbeTix.UI.Actions;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Dialogs;
using static NorbeTix.UI.SilverServices;
using DecisionsFramework;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.SL;
using Welnotec.Core.Helpers;
using Welnotec.Host.Actions.UI;
using System.Windows.Browser;

namespace Welnotec.Host.Actions.Handlers
{
    public class ViewTwoFilesActionHandler : BaseActionHandler
    {
        /// <summary>
        /// Holds the most recently opened window; each Execute replaces it.
        /// </summary>
        SilverWindow window;

        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            // Direct cast, so any other action type throws before anything is shown.
            ViewTwoFilesAction act = (ViewTwoFilesAction)action;
            SilverDispatcher.Send(() =>
            {
                // The left and right files and their headers are passed to the viewer in that
                // order.
                this.window = new SilverWindow(new TwoFilesInternalViewer(act.LeftFile, act.RightFile, act.LeftHeaderText, act.RightHeaderText))
                {
                    Title = action.Name,
                    CanResize = true,
                    CanMaximize = true
                };
                this.window.Show();
            });
        }
    }
}
