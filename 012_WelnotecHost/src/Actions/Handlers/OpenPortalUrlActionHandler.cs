/*
 * Opens a portal URL in a new browser window, either as a sized popup (Execute) or full screen
 * (RunInFullScreen). In both paths a null RelativeUrl falls back to default.aspx, and navigation
 * happens on the UI dispatcher. RunInFullScreen first makes the relative URL absolute with
 * GetCompleteUri, using the Silverlight host's source address.
 */
using System;
using System.Windows.Browser;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.SL;
using System.Windows;
using Welnotec.Core;

namespace Welnotec.Host.Actions.Handlers
{
    public class OpenPortalUrlActionHandler : BaseActionHandler
    {
        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            OpenPortalUrlAction openPortalAction = (OpenPortalUrlAction)action;

            // The default is written back into the action object, so the caller's action holds
            // default.aspx afterwards.
            if (openPortalAction.RelativeUrl == null)
                openPortalAction.RelativeUrl = "default.aspx";

            SilverDispatcher.Send(() =>
            {
                // RelativeOrAbsolute accepts both forms, so both an absolute run-flow URL and a
                // relative alias URL are accepted here.
                Uri resultUri = new Uri(openPortalAction.RelativeUrl, UriKind.RelativeOrAbsolute);
                // Window features, including Width and Height, are applied only when popups are
                // allowed; otherwise a plain _blank navigation is used.
                if (openPortalAction.OpenInNewWindow && HtmlPage.IsPopupWindowAllowed)
                {
                    HtmlPage.Window.Navigate(resultUri, "_blank", string.Format("directories=no,menubar=no,resizable=yes,scrollbars=yes,status=no,titlebar=no,toolbar=no,width={0},height={1}",
                        openPortalAction.Width, openPortalAction.Height));
                }
                else
                    HtmlPage.Window.Navigate(resultUri, "_blank");
            });
        }

        private Uri GetCompleteUri(Uri relativeUri)
        {
            string addy = relativeUri.ToString();
            if (addy.StartsWith("http:") || addy.StartsWith("https:"))
                return relativeUri;
            else
            {
                var uriBuilder = new UriBuilder(SilverApplication.Current.Host.Source);
                string rootUrl = string.Empty;
                if (uriBuilder.Path.IndexOf("/silverbin/", StringComparison.OrdinalIgnoreCase) > -1)
                    rootUrl = SilverApplication.Current.Host.Source.AbsoluteUri.Substring(0 , SilverApplication.Current.Host.Source.AbsoluteUri.IndexOf("silverbin/", StringComparison.OrdinalIgnoreCase) );

                //Replace /sl/ to /
                string uriString = rootUrl;
                var baseUri = new Uri(rootUrl);
                if (uriString.IndexOf("/sl/", StringComparison.OrdinalIgnoreCase) > -1 && addy.IndexOf("sl/", StringComparison.OrdinalIgnoreCase) > -1)
                {
                    uriString = uriString.ToLower().Split(new string[] { "/sl/" }, StringSplitOptions.None)[0];
                    baseUri = new Uri(uriString + "/");
                }

                // Resolves the relative address against whichever base was chosen above.
                return new Uri(baseUri, relativeUri);
            }
        }

        public void RunInFullScreen(BaseActionType action)
        {
            OpenPortalUrlAction openPortalAction = (OpenPortalUrlAction)action;

            if (openPortalAction.RelativeUrl == null)
                openPortalAction.RelativeUrl = "default.aspx";

            SilverDispatcher.Send(() =>
            {
                // The relative URI is made absolute against the host root before navigation.
                Uri relativeUri = new Uri(openPortalAction.RelativeUrl, UriKind.Relative);
                Uri resultUri = GetCompleteUri(relativeUri);
                // fullscreen=yes, with top and left at zero, requests a full-screen window without
                // browser chrome.
                HtmlPage.Window.Navigate(resultUri, "_blank", "directories=no,menubar=no,scrollbars=no,status=no,titlebar=no,toolbar=no,top=0,left=0,fullscreen=yes");
            });
        }
    }
}
