/*
 * Maps form rules to handler objects and chooses which rules run at startup or after a component
 * changes. It also finds the data producers that feed those rules, runs the handlers, and applies
 * their results to a run surface. The types pass from one step to the next: RulesToRun yields
 * rules, GetHandler wraps each rule, RunRules runs the handlers with the form data and a tracking
 * id, and ProcessRules reads the handlers' states and results. ProcessRules then pushes validation
 * issues, visibilities, data flow data and an outcome path to the surface.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DecisionsFramework;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Utilities;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;

namespace Welnotec.Designers.Forms.Runtime {
    internal static class FormRuleHandlerFactory {
        internal static IFormRuleHandler GetHandler(IFormRule rule) {
            if (rule == null)
                throw new ArgumentNullException("rule");
            // Dispatch is by runtime type, checked in this order, and any rule that matches none
            // of the four types throws InvalidOperationException.
            if (rule is FormCustomRule)
                return new ValidationRuleHandler((FormCustomRule)rule);
            else if (rule is FormVisibilityRule)
                return new VisibilityRuleHandler((FormVisibilityRule)rule);
            else if (rule is FormDataFlow)
                return new DataFlowHandler((FormDataFlow)rule);
            else if (rule is FormOutcomeRuleGroup)
                return new OutcomeRuleHandler((FormOutcomeRuleGroup)rule);
            else
                throw new InvalidOperationException(string.Format("Unknow form rule type: '{0}'.", rule.GetType().Name));
        }

        /// <summary>
        /// At startup (no component): the visibility rules, the data flows marked Run at Startup
        /// and the custom rules marked to run when the form shows. Afterwards: the rules whose
        /// triggers name the component, and the custom rules named in onValueChange.
        /// </summary>
        internal static IFormRule[] RulesToRun(IEnumerable<IFormRule> rules, string componentName, string[] onValueChange, bool isStartup) {
            // Null rules are dropped, and null trigger or onValueChange arrays count as empty. At
            // startup componentName and onValueChange are ignored. For example, with componentName
            // "Amount", a visibility rule whose triggers include "Amount" is selected; a custom
            // rule is also selected when only its RuleName appears in onValueChange.
            return rules.Where(r => r != null && (isStartup ? RunsAtStartup(r)
                : (r.Triggers ?? new string[0]).Contains(componentName)
                    || (r is FormCustomRule && (onValueChange ?? new string[0]).Contains(((FormCustomRule)r).RuleName)))).ToArray();
        }

        private static bool RunsAtStartup(IFormRule rule) {
            if (rule is FormCustomRule)
                return ((FormCustomRule)rule).ProcessOnFormShow;
            if (rule is FormDataFlow)
                return ((FormDataFlow)rule).RunAtStartup;
            // Every visibility rule runs at startup, and any other type, such as an outcome group,
            // never does.
            return rule is FormVisibilityRule;
        }

        /// <summary>
        /// The producers whose outputs carry the control data (FormDataName) that the rules'
        /// inputs read; the form's input data needs no producer.
        /// </summary>
        internal static ISilverFormDataProducer[] InvolvedProducers(IEnumerable<ISilverFormDataProducer> producers, IFormRuleHandler[] handlers) {
            // Only FormData inputs with non-blank names count; the set removes duplicate names
            // across handlers.
            HashSet<string> dataNames = new HashSet<string>(handlers
                .SelectMany(h => h.Inputs ?? new FormCustomRuleInput[0])
                .Where(i => i != null && i.InputType == FormCustomRuleInputType.FormData && !string.IsNullOrWhiteSpace(i.FormDataName))
                .Select(i => i.FormDataName));
            // A producer is kept when any output of any of its scenarios has a Name in the set,
            // with null scenarios, outputs and arrays skipped. For example, a handler reading
            // "Total" keeps a producer whose scenario outputs "Total".
            return producers.Where(p => (p.OutcomeScenarios ?? new OutcomeScenarioData[0])
                .Any(s => s != null && (s.OutputData ?? new DataDescription[0]).Any(dd => dd != null && dataNames.Contains(dd.Name))))
                .ToArray();
        }

        internal static void RunRules(IFormRuleHandler[] handlers, string flowTrackingId, IDictionary<string, object> formData) {
            if (ArrayUtilities.IsEmpty(handlers))
                return;
            // Handlers run one at a time in array order and share the same formData dictionary, so
            // an exception from one Run stops the rest.
            foreach (var handler in handlers) {
                if (handler == null)
                    continue;
                handler.Run(formData, flowTrackingId);
            }
        }
        internal static void ProcessRules(IFormRuleHandler[] handlers, BaseFormRunSurface surface) {
            if (ArrayUtilities.IsEmpty(handlers))
                return;
            if (surface == null)
                throw new ArgumentNullException("surface");
            // This query is deferred and evaluated again for each use below; it drops null
            // handlers and those still Waiting.
            var completeHandlers = handlers.Where(h => h != null && h.State != FormRuleHandlerState.Waiting);
            var validationHandlers = completeHandlers.OfType<ValidationRuleHandler>().ToArray();
            if (validationHandlers != null && validationHandlers.Length > 0) {
                // Validation handlers report in any state other than Waiting, paired by rule name
                // with their issues, while the kinds below need Completed.
                var issues = validationHandlers.Select(vh => new Tuple<String, DecisionsFramework.ValidationIssue[]>(vh.Rule.RuleName, vh.GetIssues())).ToArray();
                surface.UpdateValidationRules(issues);
            }
            var visibilityHandlers = completeHandlers.Where(h => h.State == FormRuleHandlerState.Completed).OfType<VisibilityRuleHandler>().ToArray();
            if (visibilityHandlers != null && visibilityHandlers.Length > 0) {
                var visibilities = visibilityHandlers.Select(h => new Tuple<String, Boolean>(h.RuleName, h.GetResult())).ToArray();
                surface.UpdateVisibilityRules(visibilities);
            }
            var dataFlowHandlers = completeHandlers.Where(h => h.State == FormRuleHandlerState.Completed).OfType<DataFlowHandler>().ToArray();
            if (dataFlowHandlers != null && dataFlowHandlers.Length > 0) {
                // The data of all completed flows is combined through ExpandLists into one array
                // for a single surface update.
                var flows = dataFlowHandlers.Select(h => h.GetData()).ExpandLists().ToArray();
                surface.UpdateDataFlowsData(flows);
            }
            var outcomeHandlers = completeHandlers.Where(h => h.State == FormRuleHandlerState.Completed).OfType<OutcomeRuleHandler>().ToArray();
            if (outcomeHandlers != null && outcomeHandlers.Length > 0) {
                // Only the first handler whose result is true and whose OutcomePath is non-blank
                // selects its path. A true result with a blank path is passed over, and later
                // handlers are ignored.
                foreach (var outcomeHandler in outcomeHandlers) {
                    if (!outcomeHandler.GetResult())
                        continue;
                    if (!string.IsNullOrWhiteSpace(outcomeHandler.OutcomePath)) {
                        surface.SelectPath(outcomeHandler.OutcomePath, true);
                        break;
                    }
                }
            }
        }
    }
}
