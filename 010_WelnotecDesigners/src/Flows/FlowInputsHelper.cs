/*
 * Collects input data before a flow is run. On a worker thread it asks the debug service for the
 * flow's inputs; if there are none, it reports success with no context straight away. Otherwise it
 * registers an input context, looks up the flow's registration, and opens EditFlowInputDialog on
 * the UI thread with that context. When the dialog closes, the callback gets true and the context
 * id if the dialog was confirmed, or false and null if not.
 */
using System;
using System.Windows;
using NorbeTix.UI;
using DecisionsFramework.Design.Flow.Execution;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Flow.Service.Debugging;
using DecisionsFramework.Design.InputData;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.SL;
using NorbeTix.UI.Controls;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using Welnotec.Core.Helpers;

namespace Welnotec.Designers.Flows
{
    public class FlowInputsHelper
    {
        public static void GatherFlowInputs(bool allowSaving, string actionName, string flowId, GatherInputsDone completedCallback)
        {
            // The service calls below block, so a call from the UI thread restarts this method on
            // a worker with the same arguments.
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread<bool, string, string, GatherInputsDone>(GatherFlowInputs, allowSaving, actionName,flowId,completedCallback);
                return;
            }
            var service = new FlowDebugServiceClient();
            var inputs = service.GetFlowInputs(SilverServices.Context, flowId);
            if (inputs.Length == 0)
            {
                if (completedCallback != null) completedCallback(true, null);
                return;
            }
            // The returned context id is handed to the dialog's editor, and later to the callback
            // on confirmation.
            string contextId = service.RegisterContextProviderForInputs(SilverServices.Context, flowId);
            var elementRegistration = SilverServices.ConfigSerivce.GetByID(SilverServices.Context, flowId);
            // This exception is thrown on the worker thread, so the callback is never called in
            // that case.
            if (elementRegistration == null)
                throw new Exception(string.Format("flowId = '{0}' does not exist",flowId));
            SilverDispatcher.Send(() => SilverInvoker.SafeExecute(() =>
            {
                EditFlowInputDialog dialog = new EditFlowInputDialog(
                    allowSaving,
                    actionName,
                    flowId, elementRegistration.EntityFolderID);
                // Must be set before the dialog is shown, because selecting an input edits data in
                // this context.
                dialog.SetEditingContext(contextId);
                dialog.Closed += (s, e) =>
                {
                    if (completedCallback != null)
                    {
                        if (dialog.IsConfirmed)
                        {
                            completedCallback(true,contextId);
                        }
                        else
                        {
                            completedCallback(false,null);
                        }
                    }
                };

                dialog.Show();
            }));
        }
    }
}
