/*
 * Opens a flow in a new browser window in two steps: it first gathers the flow's inputs, then
 * builds a run-flow URL and hands it to OpenPortalUrlActionHandler. Nothing is opened when input
 * gathering reports failure.
 */
using NorbeTix.UI;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Utilities;
using Welnotec.Designers.Flows;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.SL;

namespace Welnotec.Host.Actions.Handlers
{
    public class OpenFlowInNewWindowActionHandler : BaseRunFlowUrlActionHandler
    {
        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            var openAction = (OpenFlowInNewWindowAction)action;

            // The callback receives a success flag and the editing context, which later goes into
            // the run-flow URL.
            FlowInputsHelper.GatherFlowInputs(true, "Open", entityID, (succeed, editingContext) =>
            {
                if (succeed)
                    OnGatherInputsDone(userContext, openAction, entityID, editingContext);

            });
        }   

        private void OnGatherInputsDone(AbstractUserContext userContext, OpenFlowInNewWindowAction openAction, string flowId, string editingContext)
        {
            // Copies the requested window size into the portal action so that the portal handler
            // can size its popup.
            var openUrlAction = new OpenPortalUrlAction()
            {
                OpenInNewWindow = true,
                Width = openAction.Width,
                Height = openAction.Height
            };
            var openUrlActionHandler = new OpenPortalUrlActionHandler();
            SilverDispatcher.Send(() =>
            {
                // Without an alias, the flow id builds an absolute run-flow URL; with an alias, a
                // relative alias URL is used instead.
                var url = (openAction.Alias == null) ? GetRunFlowByFlowIdAbsoluteUrl(flowId, editingContext) : GetRunFlowByAliasRelativeUrl(openAction.Alias, editingContext);
                openUrlAction.RelativeUrl = url;
                // Entity, type and folder are passed as null, because the portal handler reads
                // only the action.
                openUrlActionHandler.Execute(userContext, openUrlAction, null, null, null);
            });
        }
    }
}
