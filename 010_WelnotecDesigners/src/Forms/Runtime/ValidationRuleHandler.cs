using System;
using System.Collections.Generic;
using DecisionsFramework;
using DecisionsFramework.Design.Form;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using NorbeTix.UI;
using NorbeTix.UI.Forms;

namespace Welnotec.Designers.Forms.Runtime
{
    /// <summary>
    /// Runs a form's custom validation rule on the server and turns its result into the issues
    /// shown on the controls the rule applies to.
    /// </summary>
    internal sealed class ValidationRuleHandler : BaseFormRuleHandler
    {
        private readonly FormCustomRule rule;

        public ValidationRuleHandler(FormCustomRule rule)
        {
            if (rule == null)
                throw new ArgumentNullException("rule");
            this.rule = rule;
        }

        public FormCustomRule Rule
        {
            get { return rule; }
        }

        public override FormCustomRuleInput[] Inputs
        {
            get { return rule.Inputs; }
        }

        protected override DataPair[] InternalRun(IDictionary<string, object> rawData, string flowTrackingId)
        {
            var inputData = GetInputData(rawData, rule.Inputs ?? new FormCustomRuleInput[0]);
            bool isValid = new FormServiceClient().RunRuleOrFlow(SilverServices.Context, flowTrackingId, rule.RuleId, inputData);
            return new[] { new DataPair { Name = "result", OutputValue = isValid } };
        }

        /// <summary>
        /// No issue while the rule passes (or is still waiting); the rule's break text at its level
        /// when it fails; when the rule could not run, what RuleExceptionBehavior asks for.
        /// </summary>
        internal ValidationIssue[] GetIssues()
        {
            if (State == FormRuleHandlerState.Completed)
            {
                bool passed = result != null && result.Length == 1 && result[0].OutputValue is bool && (bool)result[0].OutputValue;
                return passed ? new ValidationIssue[0] : new[] { new ValidationIssue(rule, rule.ValidationBreakText, null, rule.BreakLevel) };
            }

            if (State == FormRuleHandlerState.Failed && rule.RuleExceptionBehavior != CustomRuleNonHandledBehavior.Ignore)
            {
                string message = rule.RuleExceptionMessage ?? string.Empty;
                if (rule.AppendRuleException && error != null)
                    message += " " + error.Message;
                BreakLevel level = rule.RuleExceptionBehavior == CustomRuleNonHandledBehavior.ValidationWarn ? BreakLevel.Warning : BreakLevel.Error;
                return new[] { new ValidationIssue(rule, message.Trim(), null, level) };
            }

            return new ValidationIssue[0];
        }
    }
}
