/*
 * Turns an accepted text prompt into browser navigation: the answer is appended to the action's
 * base address after an "&" and the result opens in a new browser window. No server call is made,
 * and nothing happens when the action is not a CallRestApi.
 */
using DecisionsFramework.Design.Flow;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Actions.Common.Models;
using DecisionsFramework.ServiceLayer.Actions.Common.ViewInfo;
using DecisionsFramework.ServiceLayer.Services.ServiceClient;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.SL;
using DecisionsFramework.Utilities.Messaging;
using Welnotec.Host.Actions.Handlers;
using System;
using System.Windows.Browser;

namespace Welnotec.Host.Actions.Handlers
{
    public class CallRestApiActionHandler : GetStringActionHandler
    {

        protected override void AfterAcceptDialog(AbstractUserContext userContext, EntityActionInfo[] entities, Welnotec.Host.Actions.UI.StringEditDialog dialog, GetStringAction action)
        {
            string answer = dialog.GetAnswer();
            if (action.EnforceNotEmptyRule && String.IsNullOrEmpty(answer))
            {
                // When EnforceNotEmptyRule is off, an empty answer still produces a URI ending in
                // "&".
                NorbeTix.UI.Dialogs.MessageDialog.Show("Text cannot be empty", NorbeTix.UI.Dialogs.MessageDialogIcon.Error);
            }
            else
            {
                // Any other GetStringAction type silently does nothing, and no completion callback
                // is raised on this path.
                var restApi = action as DecisionsFramework.ServiceLayer.Services.Folder.CallRestApi;
                if (restApi != null)
                {

                    var restBaseUri = restApi.RestBaseUri;
                    // Plain concatenation with no escaping: base "B" and answer "abc" give
                    // "B&abc", so spaces or "&" in the answer pass into the URI as typed.
                    var fullUri = restBaseUri + "&" + answer;

                    // Navigation goes through the UI dispatcher, and "_blank" opens the target in
                    // a new window instead of replacing the hosting page.
                    SilverDispatcher.Send(() => {
                        Uri url = new Uri(fullUri, UriKind.RelativeOrAbsolute);
                        HtmlPage.Window.Navigate(url, "_blank");
                    });

                }
            }
        }
    }
}
