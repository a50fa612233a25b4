using System;
using System.Collections.Generic;
using System.Linq;
using DecisionsFramework.SL;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;

namespace Welnotec.Designers.Forms.Runtime
{
    public abstract partial class BaseFormRunSurface
    {
        /// <summary>
        /// Picks the form's rules to run and runs them on a background thread. At startup (no
        /// component) these are the visibility rules, the data flows and the custom rules marked
        /// to run when the form shows; afterwards the rules whose triggers name the component.
        /// </summary>
        private void CheckRulesToBeRun(ISilverFormComponent component, SilverFormEvent[] events, bool isStartup)
        {
            string componentName = component == null ? null : component.ComponentName;
            if (!isStartup && string.IsNullOrWhiteSpace(componentName))
                return;

            IEnumerable<IFormRule> rules = (CustomRules ?? new FormCustomRule[0]).Cast<IFormRule>()
                .Concat(VisibilityRules ?? new FormVisibilityRule[0])
                .Concat(DataFlows ?? new FormDataFlow[0])
                .Concat(OutcomeRuleGroups ?? new FormOutcomeRuleGroup[0]);

            IFormRule[] toRun = rules.Where(r => r != null && (isStartup ? RunsAtStartup(r) : (r.Triggers ?? new string[0]).Contains(componentName))).ToArray();
            if (toRun.Length == 0)
                return;

            IFormRuleHandler[] handlers = toRun.Select(FormRuleHandlerFactory.GetHandler).ToArray();

            // Only the producers whose controls the rules read are asked for their data.
            HashSet<string> inputNames = new HashSet<string>(handlers
                .SelectMany(h => h.Inputs ?? new FormCustomRuleInput[0])
                .Where(i => i != null && !string.IsNullOrWhiteSpace(i.FormInputName))
                .Select(i => i.FormInputName));
            ISilverFormDataProducer[] involvedProducers = this.producers
                .Where(p => p is ISilverFormComponent && inputNames.Contains(((ISilverFormComponent)p).ComponentName))
                .ToArray();

            SilverDispatcher.StartSafeThread(() => ProcessFormRules(involvedProducers, handlers));
        }

        private static bool RunsAtStartup(IFormRule rule)
        {
            FormCustomRule custom = rule as FormCustomRule;
            if (custom != null)
                return custom.ProcessOnFormShow;
            return rule is FormVisibilityRule || rule is FormDataFlow;
        }
    }
}
