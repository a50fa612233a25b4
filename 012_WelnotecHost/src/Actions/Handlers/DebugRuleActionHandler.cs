/*
 * Starts a debugger for a rule. A worker thread asks the rule debug service for an override UI
 * class name. An empty answer opens the built-in DebugRuleHost, and any other name is resolved by
 * full type name and started as an ICustomRuleDebugger. The default host is initialized inside a
 * background worker window and shown when that completes. Both run paths first re-dispatch
 * themselves to the UI thread.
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
using Welnotec.Designers.Rules;
using NorbeTix.UI.Controls.Workers;
using DecisionsFramework.ServiceLayer.Utilities;

public sealed class DebugRuleActionHandler : BaseActionHandler
{
    public override void Execute(AbstractUserContext userContext,
                                 BaseActionType action,
                                 String entityID,
                                 String entityTypeName,
                                 String folderID)
    {
        // Whitespace-only values are rejected too, and are reported as ArgumentNullException. The
        // rule id used later comes from the action's ElementId, not from entityID.
        if(String.IsNullOrWhiteSpace(entityTypeName)) throw new ArgumentNullException("entityTypeName");
        if(String.IsNullOrWhiteSpace(entityID)) throw new ArgumentNullException("entityID");
        // The type check comes before the cast, so a wrong action type gives an ArgumentException
        // naming the action parameter instead of an invalid cast.
        if(action is DebugRuleAction == false) throw new ArgumentException("Action must be an DebugRuleAction.", "action");

        var editAction = (DebugRuleAction)action;

        RuleDebugServiceClient debugService = new RuleDebugServiceClient();
        SilverDispatcher.StartThread(() =>
        {
            string uiClassName = debugService.GetOverrideDebugUIClassName(SilverServices.Context, editAction.ElementId);
            if (String.IsNullOrEmpty(uiClassName))
                this.RunDefaultDebugger(editAction.ElementId);
            else
                this.RunCustomDebugger(uiClassName, editAction.ElementId);
        });
    }

    void RunDefaultDebugger(string ruleId)
    {
        // Execute calls this from a worker thread, so the first pass re-posts itself to the UI
        // thread and returns.
        if (!SilverDispatcher.IsOnUIThread)
        {
            SilverDispatcher.Send(() => RunDefaultDebugger(ruleId));
            return;
        }
        
        var debugger = new DebugRuleHost(ruleId);
        var worker = new BackgroundWorker();
        worker.CanCloseWhenCrashed = true;

        worker.Completed += (s,a) => 
        {
            SilverDispatcher.Send(() => 
            {
                worker.Close();
                debugger.Show();
            });
        };
        worker.Show();

        // The host is shown only after Initialize has run inside the worker.
        worker.Start(debugger.Initialize);
    }

    void RunCustomDebugger(string className, string ruleId)
    {
        if (!SilverDispatcher.IsOnUIThread)
        {
            SilverDispatcher.Send(() => RunCustomDebugger(className, ruleId));
            return;
        }

        Type debuggerType = TypeUtilities.FindTypeByFullName(className);
        if (debuggerType == null) throw new Exception(String.Format("Debugger type '{0}' was not found", className));
        // The as cast gives null for a type without the interface, which is caught just below; a
        // type with no parameterless constructor throws from CreateInstance.
        ICustomRuleDebugger debugger = Activator.CreateInstance(debuggerType) as ICustomRuleDebugger;
        if (debugger == null) throw new Exception(String.Format("Type '{0}' does not implement ICustomRuleDebugger", debuggerType));
        debugger.Start(ruleId);
    }
}
