using System;
using System.Collections.Generic;
using DecisionsFramework.Design.Form;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using NorbeTix.UI;
using NorbeTix.UI.Forms;

namespace Welnotec.Designers.Forms.Runtime
{
    /// <summary>
    /// Runs a form's visibility rule on the server; its true/false result shows (enables) or hides
    /// (disables) the controls the rule applies to.
    /// </summary>
    internal sealed class VisibilityRuleHandler : BaseFormRuleHandler
    {
        private readonly FormVisibilityRule rule;

        public VisibilityRuleHandler(FormVisibilityRule rule)
        {
            if (rule == null)
                throw new ArgumentNullException("rule");
            this.rule = rule;
        }

        public string RuleName
        {
            get { return rule.RuleName; }
        }

        public override FormCustomRuleInput[] Inputs
        {
            get { return ((IFormRule)rule).RuleInputs; }
        }

        protected override DataPair[] InternalRun(IDictionary<string, object> rawData, string flowTrackingId)
        {
            var inputData = GetInputData(rawData, Inputs ?? new FormCustomRuleInput[0]);
            bool visible = new FormServiceClient().RunRuleOrFlow(SilverServices.Context, flowTrackingId, rule.RuleId, inputData);
            return new[] { new DataPair { Name = "result", OutputValue = visible } };
        }

        /// <summary>False until the rule has run; then the rule's answer.</summary>
        internal bool GetResult()
        {
            if (State != FormRuleHandlerState.Completed)
                return false;
            return result != null && result.Length == 1 && result[0].OutputValue is bool && (bool)result[0].OutputValue;
        }
    }
}
