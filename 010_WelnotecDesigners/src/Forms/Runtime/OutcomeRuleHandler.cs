/*
 * Runs a group of outcome rules through the form service and reports whether every rule passed, as
 * a single Boolean pair named "result". The loop stops at the first rule that fails, and an empty
 * or missing rule list counts as failure. GetResult reads that value back and gives false until
 * the handler is Completed.
 */
using System;
using System.Collections.Generic;
using NorbeTix.UI.Forms;
using DecisionsFramework;
using DecisionsFramework.Design.Form;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using NorbeTix.UI;
using DecisionsFramework.Utilities;

namespace Welnotec.Designers.Forms.Runtime {
    internal sealed class OutcomeRuleHandler : BaseFormRuleHandler {
        private FormOutcomeRuleGroup group;
        public OutcomeRuleHandler(FormOutcomeRuleGroup group) {
            if (group == null)
                throw new ArgumentNullException("group");
            this.group = group;
        }
        public override FormCustomRuleInput[] Inputs {
            get {
                return ((IFormRule)group).RuleInputs;
            }
        }
        public String OutcomePath {
            get {
                return group.OutcomePath;
            }
        }
        protected override DataPair[] InternalRun(IDictionary<String, Object> rawData, String flowTrackingId) {
            Boolean result = true;
            if (!ArrayUtilities.IsEmpty(group.Rules)) {
                var formService = new FormServiceClient();
                foreach (var rule in group.Rules) {
                    // Each rule receives only the inputs it names, drawn from rawData, along with
                    // the shared tracking id.
                    var inputData = GetInputData(rawData, rule.Inputs);
                    var isValid = formService.RunRuleOrFlow(SilverServices.Context, flowTrackingId, rule.RuleId, inputData);
                    if (!isValid) {
                        result = false;
                        break;
                    }
                }
            } else
                result = false;
            return new[] { new DataPair { Name = "result", OutputValue = result } };
        }
        internal Boolean GetResult() {
            if (State != FormRuleHandlerState.Completed)
                return false;
            else
                return result == null || result.Length != 1 || !(result[0].OutputValue is Boolean) ? false : (Boolean)result[0].OutputValue;
        }
    }
}
