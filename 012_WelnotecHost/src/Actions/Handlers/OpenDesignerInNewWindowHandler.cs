/*
 * Builds an edit URL for a designer element and opens it in a new browser window. Element types
 * that are not known are rejected with an error popup. Forms, pages, reports and flows get a query
 * parameter named after their type. Any other known type falls back to a default.aspx registration
 * URL. The navigation is sent through the dispatcher, and it asks for a sized popup only when the
 * host page allows popups.
 */
using System;
using System.Windows.Browser;
using NorbeTix.UI.Controls;
using static NorbeTix.UI.SilverServices;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.Utilities;
using Welnotec.Host.LocalServices;

namespace Welnotec.Host.Actions.Handlers
{
    public class OpenDesignerInNewWindowHandler : BaseActionHandler
    {
        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            var registrationAction = (OpenDesignerInNewWindowAction)action;
            
            // An unknown type stops here with an error popup, and no URL is built.
            if (!registrationAction.IsKnownEditedType)
            {
                SilverErrorPopup.ShowException("Cannot open designer",
                                               String.Format("Unknwon designer for element type {0}", registrationAction.ElementType),
                                               null);
                return;
            }

            string parameter = null;

            // Maps the element type to its ID parameter name. Any other type leaves parameter null
            // and takes the registration URL branch.
            if (registrationAction.ElementType == ElementType.Form) parameter = "FormId";
            else if (registrationAction.ElementType == ElementType.Page) parameter = "PageId";
            else if (registrationAction.ElementType == ElementType.Report) parameter = "ReportId";
            else if (registrationAction.ElementType == ElementType.Flow) parameter = "FlowId";

            string relativeUrl = null;

            if (!String.IsNullOrEmpty(parameter))
            {
                // For example, a Form with ElementId "abc" gives "?FormId=abc&Action=edit". The ID
                // is URL encoded, so characters such as & or spaces cannot break the query string.
                relativeUrl = String.Format("?{0}={1}&Action=edit",
                                                         parameter,
                                                         HttpUtility.UrlEncode(registrationAction.ElementId));
            }
            else
            {
                // Fallback for other known types: the element ID is passed as registrationId to
                // default.aspx.
                relativeUrl = String.Format("default.aspx?action=edit&registrationId={0}",
                                                         HttpUtility.UrlEncode(registrationAction.ElementId));
            }

            SilverDispatcher.Send(() =>
            {
                // PortalHelper.MakePortalBaseUrl must return an absolute URL, because this Uri
                // constructor throws on a relative one.
                var url = new Uri(PortalHelper.MakePortalBaseUrl(relativeUrl), UriKind.Absolute);
                // When popups are allowed, the window opens at the top-left at 1024 by 768 with no
                // browser toolbars. Otherwise a plain new window is opened with no features set.
                if (HtmlPage.IsPopupWindowAllowed)
                    HtmlPage.Window.Navigate(url, "_blank", "directories=no,menubar=no,resizable=yes,scrollbars=yes,status=no,titlebar=no,toolbar=no,top=0,left=0,width=1024,height=768");
                else HtmlPage.Window.Navigate(url, "_blank");
            });
        }
    }
}
