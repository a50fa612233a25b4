/*
 * Opens an action's URL in a new browser window on the UI dispatcher. The window is a sized popup
 * when the browser allows popups and a plain new-window navigation otherwise. A null Url throws
 * before anything is dispatched.
 */
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Utilities;
using System.Windows;
using System;
using System.Windows.Browser;
using DecisionsFramework.SL;

namespace Welnotec.Host.Actions.Handlers
{
    public class OpenUrlActionHandler : BaseActionHandler
    {
        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            OpenUrlAction openUrlAction = (OpenUrlAction)action;
            if (openUrlAction.Url == null)
                throw new Exception("Url cannot be null");
            SilverDispatcher.Send(() =>
            {
                Uri resultUri;

                // IsRelative picks the UriKind, so a URL of the other form throws when the Uri is
                // constructed.
                if (openUrlAction.IsRelative)
                    resultUri = new Uri(openUrlAction.Url, UriKind.Relative);
                else
                    resultUri = new Uri(openUrlAction.Url, UriKind.Absolute);

                if (HtmlPage.IsPopupWindowAllowed)
                {
                    if (openUrlAction.IsRelative)
                    {
                        // Only the popup branch resolves a relative URL against the current page's
                        // address; the else branch passes the Uri as it was built.
                        resultUri = new Uri(HtmlPage.Document.DocumentUri, resultUri);
                    }
                    // HasChrome true gives toolbar=no and false gives toolbar=yes in the features
                    // string.
                    string hasChrome = openUrlAction.HasChrome ? "no" : "yes";
                    HtmlPage.Window.Navigate(resultUri, "_blank", string.Format("directories=no,menubar=no,resizable=yes,scrollbars=yes,status=no,titlebar=no,toolbar={0},width={1},height={2}", hasChrome,
                        openUrlAction.Width, openUrlAction.Height));
                }
                else
                    HtmlPage.Window.Navigate(resultUri, "_blank");
            });
        }
    }
}
