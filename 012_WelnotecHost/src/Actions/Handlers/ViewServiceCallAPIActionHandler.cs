/*
 * Builds a portal URL for viewing a registered component's API and opens it in a browser window,
 * sized when a new window is requested and popups are allowed.
 */
using DecisionsFramework;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.Portal;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.SL;
using System;
using System.Windows.Browser;
using DecisionsFramework.ServiceLayer.Utilities.Common;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;

namespace Welnotec.Host.Actions.Handlers
{

    public class ViewServiceCallAPIActionHandler : BaseActionHandler
    {
        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            // Direct cast, so any other action type throws InvalidCastException here.
            ViewServiceCallAPIAction actionInstance = (ViewServiceCallAPIAction)action;

            // With InstanceName "main", ElementType "Flow" and ComponentRegistrationId "42", this
            // yields "main/?FlowId=42&Action=viewapi"; the element type becomes the prefix of the
            // query key.
            string url = string.Format("{0}/?{1}Id={2}&Action=viewapi", actionInstance.InstanceName, actionInstance.ElementType, actionInstance.ComponentRegistrationId);
            OpenPortalUrlActionExecute(PortalHelper.MakePortalBaseUrl(url), actionInstance.OpenInNewWindow, actionInstance.Width, actionInstance.Height);
        }
        #region Helper methods

        private void OpenPortalUrlActionExecute(string url, bool openInNewWindow, int width, int height)
        {
            SilverDispatcher.Send(() =>
            {
                // RelativeOrAbsolute accepts whichever form the portal helper returned.
                var u = new Uri(url, UriKind.RelativeOrAbsolute);

                // The sized popup is used only when a new window is requested and the browser
                // allows popups; with Width 800 and Height 600, the feature string ends in
                // width=800,height=600. Otherwise the URL opens in a _blank target without those
                // features.
                if (openInNewWindow && HtmlPage.IsPopupWindowAllowed)
                    HtmlPage.Window.Navigate(u, "_blank",
                                             "directories=no,menubar=no,resizable=yes,scrollbars=yes,status=no,titlebar=no,toolbar=no,width="
                                             + width + ",height=" + height);
                else
                    HtmlPage.Window.Navigate(u, "_blank");
            });
        }

        #endregion
    }
}
