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
        /// Picks the form's rules to run (FormRuleHandlerFactory.RulesToRun) and runs them on a
        /// background thread, asking only the producers whose data the rules read.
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

            // "Run Rules On Change": the custom rules the component names run when its value changes
            // (a file upload tells of a new file as a selection change).
            string[] onValueChange = component is IRuntimeValidationRulesProvider
                && (events ?? new SilverFormEvent[0]).Any(e => e != null && (e.ValueChanged || e.Equals(SilverFormEvents.SelectionChanged)))
                ? ((IRuntimeValidationRulesProvider)component).RunCustomRulesOnValueChange : null;

            IFormRule[] toRun = FormRuleHandlerFactory.RulesToRun(rules, componentName, onValueChange, isStartup);
            if (toRun.Length == 0)
                return;

            IFormRuleHandler[] handlers = toRun.Select(FormRuleHandlerFactory.GetHandler).ToArray();
            ISilverFormDataProducer[] involvedProducers = FormRuleHandlerFactory.InvolvedProducers(this.producers, handlers);

            SilverDispatcher.StartSafeThread(() => ProcessFormRules(involvedProducers, handlers));
        }
    }
}
