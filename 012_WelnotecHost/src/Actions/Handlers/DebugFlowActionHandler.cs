/*
 * Starts a debugger for a flow. On a worker thread it asks the flow debug service whether the flow
 * names an override debugger UI class. If no name comes back, the built-in DebugFlowHost is
 * initialized inside a background worker window and shown once that finishes. If a name comes
 * back, it is resolved to a type, instantiated and started as an ICustomFlowDebugger. Both run
 * paths first re-dispatch themselves to the UI thread, because they are called from the worker
 * thread.
 */
namespace Welnotec.Host.Actions.Handlers;

using System;
using NorbeTix.UI.Actions.Interfaces;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Core;
using SilverServices = NorbeTix.UI.SilverServices;
using DecisionsFramework;
using DecisionsFramework.Design.Flow.Service.Debugging;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.SL;
using DecisionsFramework.Utilities;
using Welnotec.Designers.Flows;
using NorbeTix.UI.Controls.Workers;
using DecisionsFramework.ServiceLayer.Utilities;

public class DebugFlowActionHandler : BaseActionHandler
{
    public override void Execute(AbstractUserContext userContext, BaseActionType action, String entityID, String entityTypeName, String folderID)
    {
        // entityTypeName may be empty but not null, and entityID must be non-empty; however, the
        // flow id actually used comes from the action's ElementId.
        if (entityTypeName == null) throw new ArgumentNullException("entityTypeName");
        if (String.IsNullOrEmpty(entityID)) throw new ArgumentNullException("entityID");

        if(action is DebugFlowAction == false) throw new ArgumentException("action must be an DebugFlowAction");


        DebugFlowAction editAction = (DebugFlowAction)action;

        FlowDebugServiceClient debugService = new FlowDebugServiceClient();
        // The override lookup runs off the UI thread.
        SilverDispatcher.StartThread(() =>
        {
            string uiClassName = debugService.GetOverrideDebugUIClassName(SilverServices.Context, editAction.ElementId);
            if (String.IsNullOrEmpty(uiClassName))
                this.RunDefaultDebugger(editAction.ElementId);
            else
                this.RunCustomDebugger(uiClassName, editAction.ElementId);
        });
    }

    void RunDefaultDebugger(string flowId)
    {
        if (!SilverDispatcher.IsOnUIThread)
        {
            SilverDispatcher.Send(() => RunDefaultDebugger(flowId));
            return;
        }
        
        var debugger = new DebugFlowHost(flowId);
        var worker = new BackgroundWorker();
        worker.CanCloseWhenCrashed = true;

        // On completion, closing the progress window and showing the debugger are both dispatched
        // to the UI thread.
        worker.Completed += (s,a) => 
        {
            SilverDispatcher.Send(() => 
            {
                worker.Close();
                debugger.Show();
            });
        };
        worker.Show();

        worker.Start(debugger.Initialize);
    }

    void RunCustomDebugger(string className, string flowId)
    {
        if (!SilverDispatcher.IsOnUIThread)
        {
            SilverDispatcher.Send(() => RunCustomDebugger(className, flowId));
            return;
        }
        
        Type debuggerType = TypeUtilities.FindTypeByFullName(className);
        // Neither this throw nor the one below is caught in this class.
        if (debuggerType == null) throw new Exception(String.Format("Debugger type '{0}' was not found", className));
        // The as cast gives null for a type that does not implement the interface, and the next
        // check turns that into an exception. A type without a public parameterless constructor
        // throws from CreateInstance itself.
        ICustomFlowDebugger debugger = Activator.CreateInstance(debuggerType) as ICustomFlowDebugger;
        if (debugger == null) throw new Exception(String.Format("Type '{0}' does not implement ICustomFlowDebugger", debuggerType));
        debugger.Start(flowId);
    }
}
