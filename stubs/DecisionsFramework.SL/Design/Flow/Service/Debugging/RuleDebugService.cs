// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): contract of the server's
// RuleDebugService (debug runs of a rule and their inputs), its client, which reaches the implementation
// registered with ServiceClientFactory (no server here), and the events a debugged rule reports.
// Data classes only hold their values.
using System;
using DecisionsFramework.SL;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.ServiceLayer.Utilities;

namespace DecisionsFramework.Design.Flow.Service.Debugging
{
    public partial interface IRuleDebugServiceContract
    {
        string GetOverrideDebugUIClassName(AbstractUserContext userContext, string ruleId);
        DataDescription[] GetRuleInputs(AbstractUserContext userContext, string ruleId);
        string RegisterContextProviderForInputs(AbstractUserContext userContext, string ruleId);
        void RunRuleWithTrackingId(AbstractUserContext userContext, string ruleId, string ruleTrackingId);
        void RunRuleWithEditingDataAndTrackingId(AbstractUserContext userContext, string ruleId, string editingContextId, string ruleTrackingId);
        void RunRuleFromStoredDataAndTrackingId(AbstractUserContext userContext, string ruleId, string inputDataId, string ruleTrackingId);
    }

    public partial class RuleDebugServiceClient : ServiceClientBase<IRuleDebugServiceContract>
    {
        public string GetOverrideDebugUIClassName(AbstractUserContext userContext, string ruleId)
        {
            return Invoke("GetOverrideDebugUIClassName", s => s.GetOverrideDebugUIClassName(userContext, ruleId));
        }

        public DataDescription[] GetRuleInputs(AbstractUserContext userContext, string ruleId)
        {
            return Invoke("GetRuleInputs", s => s.GetRuleInputs(userContext, ruleId));
        }

        public string RegisterContextProviderForInputs(AbstractUserContext userContext, string ruleId)
        {
            return Invoke("RegisterContextProviderForInputs", s => s.RegisterContextProviderForInputs(userContext, ruleId));
        }

        public void RunRuleWithTrackingId(AbstractUserContext userContext, string ruleId, string ruleTrackingId)
        {
            Invoke("RunRuleWithTrackingId", s => s.RunRuleWithTrackingId(userContext, ruleId, ruleTrackingId));
        }

        public void RunRuleWithEditingDataAndTrackingId(AbstractUserContext userContext, string ruleId, string editingContextId, string ruleTrackingId)
        {
            Invoke("RunRuleWithEditingDataAndTrackingId", s => s.RunRuleWithEditingDataAndTrackingId(userContext, ruleId, editingContextId, ruleTrackingId));
        }

        public void RunRuleFromStoredDataAndTrackingId(AbstractUserContext userContext, string ruleId, string inputDataId, string ruleTrackingId)
        {
            Invoke("RunRuleFromStoredDataAndTrackingId", s => s.RunRuleFromStoredDataAndTrackingId(userContext, ruleId, inputDataId, ruleTrackingId));
        }
    }

    /// <summary>The outcome of a unit test of a rule (only named by the rule designer's unit test interfaces).</summary>
    public partial class UnitTestResult
    {
    }
}

namespace DecisionsFramework.Design.Flow.Service.Debugging.Events
{
    public enum RuleExecutionResult { Success, Failure }

    /// <summary>Something a debugged rule reports to the debugger.</summary>
    public partial class RuleDebugEvent
    {
        public string RuleTrackingId { get; set; }
    }

    public partial class RuleStepExecutingEvent : RuleDebugEvent
    {
        public string RuleStepId { get; set; }
        public string RuleStepName { get; set; }
    }

    public partial class RuleStepExecutedEvent : RuleDebugEvent
    {
        public string RuleStepId { get; set; }
        public string RuleStepName { get; set; }
        public RuleExecutionResult Result { get; set; }
    }

    public partial class RuleExecutionCompletedEvent : RuleDebugEvent
    {
        public RuleExecutionResult Result { get; set; }
        public string LastRuleStepId { get; set; }
    }

    public partial class RuleExceptionEvent : RuleDebugEvent
    {
    }

    public partial class RuleStepExceptionEvent : RuleExceptionEvent
    {
        public string RuleStepId { get; set; }
    }
}
