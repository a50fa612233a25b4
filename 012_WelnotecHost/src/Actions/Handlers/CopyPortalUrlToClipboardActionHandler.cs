/*
 * Turns the action's RelativeUrl into an absolute address, resolved against the current page's
 * address, and copies it to the clipboard. An empty or null RelativeUrl only logs an error.
 * Completion is signalled either way.
 */
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Utilities;
using System;
using System.Windows.Browser;

namespace Welnotec.Host.Actions.Handlers
{
    public class CopyPortalUrlToClipboardActionHandler : BaseActionHandler
    {
        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            CopyPortalUrlToClipboardAction realAction = (CopyPortalUrlToClipboardAction)action;
            if (!String.IsNullOrEmpty(realAction.RelativeUrl))
            {
                Uri baseUrl = new Uri(realAction.RelativeUrl, UriKind.Relative);
                Uri resultUrl = new Uri(HtmlPage.Document.DocumentUri, baseUrl);
                NorbeTix.UI.ClipboardUtils.SetText(resultUrl.AbsoluteUri);
            }
            else
            {
                new DecisionsFramework.Log(typeof(CopyPortalUrlToClipboardActionHandler)).LogError(null, "RelativeUrl is null or empty");
            }
            // Reached from both branches, so the handler always reports completion.
            this.OnExecutionCompleted();
        }
    }
}
