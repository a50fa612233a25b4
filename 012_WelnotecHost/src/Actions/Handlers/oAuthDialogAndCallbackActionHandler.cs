/*
 * Walks the user through Twitter PIN authorization in three chained steps. Execute starts an
 * authorization request in the background and then shows an instructions dialog. Closing that
 * dialog triggers StartAuthDialog, which opens the request's signed URI in a new browser window
 * and prompts for the PIN. Closing the PIN dialog triggers DialogClosed, which passes the PIN and
 * the same request to CompleteAuthorizationSetup. The fields carry state between the steps, so
 * they must run in this order.
 */
using NorbeTix.UI.Dialogs;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Services.Twitter;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.SL;
using Welnotec.Core.Helpers;
using Welnotec.Host.Actions.UI;
using System;
using System.Windows.Browser;
using System.Windows.Controls;

namespace Welnotec.Host.Actions.Handlers
{
    public class oAuthDialogAndCallbackActionHandler : BaseActionHandler
    {
        TwitterServiceClient ts = new TwitterServiceClient();
        /// <summary>
        /// This field is set by Execute's background call and read by both later steps.
        /// StartAuthDialog relies on it having been assigned before the instructions dialog is
        /// closed.
        /// </summary>
        OAuthRequest myRequest;
        string verifier;

        public override void  Execute(AbstractUserContext userContext, DecisionsFramework.ServiceLayer.Actions.BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            OAuthAction oAuth = (OAuthAction)action;
            OnLayoutResized(200, 200);

            SilverInvoker.SafeExecuteAsync(() =>
            {
                myRequest = ts.StartAuthorizationRequest();
                SilverDispatcher.Send(() =>
                {
                    WelnotecDialog dialog = new WelnotecDialog();
                    dialog.Title = "Authorizing Twitter";
                    dialog.Content = @"Twitter must be activated from Internet Explorer.
In order to use this application with Twitter for notifications you need to do
 the following:
   1. A window will pop up next for you to login to Twitter
   2. Login and copy the code displayed
   3. Enter this code when prompted to ""Enter PIN"".";
                    dialog.OKButton = new Button() { Content = "Ok" };
                    // Chaining the next step to Closed means the browser window only opens after
                    // the user dismisses the instructions.
                    dialog.Closed += StartAuthDialog;
                    dialog.Show();
                }
                );
            });
        }

        void StartAuthDialog(object sender, EventArgs arguments)
        {         
               SilverDispatcher.Send(() =>
               {
                   HtmlPage.Window.Navigate(myRequest.SignedUri, "_blank", "toolbar=1,scrollbars=1,location=1,status=1,menubar=1,resizable=1,width=800,height=500");                
                   StringEditDialog dialog = new StringEditDialog();
                   dialog.SetupDialog("Enter PIN", "PIN:", string.Empty, GetTextType.Multiline);             
                   dialog.Closed += DialogClosed;
                   dialog.Show();
                   
               });
        }

        private void DialogClosed(object sender, EventArgs args)
        {           
            // This cast holds because DialogClosed is subscribed only to the StringEditDialog
            // created in StartAuthDialog.
            string answer = ((StringEditDialog)sender).GetAnswer();
            verifier = answer;
            MessageDialog.Warn("Authorizing Northwind SaaS platform to use Twitter");
            SilverInvoker.SafeExecuteAsync(() =>
            {
                // The PIN is paired with the same request whose signed URI the user visited.
                ts.CompleteAuthorizationSetup(myRequest, verifier);         
            });
        }
    }
}
