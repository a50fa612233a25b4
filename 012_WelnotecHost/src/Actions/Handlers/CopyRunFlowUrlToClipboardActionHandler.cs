/*
 * Builds a run-flow URL for the flow, keyed by the action's alias or else by the flow id, and
 * copies the absolute address to the clipboard. When the flow takes inputs, they are gathered
 * first in a "Copy Url" dialog, and the resulting editing context is built into the URL.
 */
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.SL;
using Welnotec.Designers.Flows;
using System;
using System.Windows.Browser;

namespace Welnotec.Host.Actions.Handlers
{
    public class CopyRunFlowUrlToClipboardActionHandler : BaseRunFlowUrlActionHandler
    {
        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            CopyRunFlowUrlToClipboardAction copyAction = (CopyRunFlowUrlToClipboardAction)action;
            // With inputs, the callback continues only when succeed is true. Without inputs, the
            // URL is built at once with a null editing context.
            if (copyAction.HasInputData)
            {
                FlowInputsHelper.GatherFlowInputs(true, "Copy Url", entityID,
                    delegate(bool succeed, string editingContext)
                    {
                        if (succeed)
                        {
                            OnGatherInputsDone(userContext, copyAction.Alias, entityID, editingContext);
                        }
                    });
            }
            else
            {
                OnGatherInputsDone(userContext, copyAction.Alias, entityID, null);
            }

        }
        private void OnGatherInputsDone(AbstractUserContext userContext, string alias, string flowId, string editingContext)
        {
            // A null alias falls back to the flow-id form of the URL; any non-null alias, even an
            // empty one, uses the alias form.
            string relativeUrl = alias == null ?
                GetRunFlowByFlowIdRelativeUrl(flowId, editingContext) :
                GetRunFlowByAliasRelativeUrl(alias, editingContext);

            // Send runs the clipboard write and the completion on the UI thread, the same way the
            // popup in CreateElements is built there.
            SilverDispatcher.Send(() =>
            {
                Uri absoluteUrl = new Uri(HtmlPage.Document.DocumentUri, relativeUrl);
                NorbeTix.UI.ClipboardUtils.SetText(absoluteUrl.AbsoluteUri);
                OnExecutionCompleted();
            });
        }
    }
}
