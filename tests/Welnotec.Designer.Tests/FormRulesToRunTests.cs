/*
 * Tests how FormRuleHandlerFactory selects work for a running form. RulesToRun picks rules for
 * form startup or for a changed control, keeping the order of the rules array. InvolvedProducers
 * picks the controls whose output data feed the inputs of the given rule handlers. The nested
 * Producer gives each test control nothing but its outcome scenarios.
 */
using System.Collections.Generic;
using System.Linq;
using DecisionsFramework.Design.Flow.Mapping;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using Welnotec.Designers.Forms.Runtime;
using Xunit;

namespace Welnotec.Designer.Tests
{
    /// <summary>
    /// Which of a running form's rules run, when the form shows and when a control changes, and
    /// which controls are asked for the values the rules read.
    /// </summary>
    public class FormRulesToRunTests
    {
        /// <summary>
        /// Implements the producer interface with fixed outcome scenarios; ProduceData returns an
        /// empty dictionary and both output lists are empty, so the scenarios are the only data a
        /// test sets.
        /// </summary>
        private sealed class Producer : ISilverFormDataProducer
        {
            public Producer(OutcomeScenarioData[] scenarios) { OutcomeScenarios = scenarios; }
            public OutcomeScenarioData[] OutcomeScenarios { get; private set; }
            public Dictionary<string, object> ProduceData(string outcomePath) { return new Dictionary<string, object>(); }
            public string[] RequiredOnOutputs { get { return new string[0]; } }
            public string[] OptionalOnOutputs { get { return new string[0]; } }
        }

        /// <summary>
        /// String type used for the data items that both producers publish.
        /// </summary>
        private static readonly DecisionsType Text = new DecisionsNativeType(typeof(string));

        [Fact]
        public void StartupRunsFormShowRulesAndStartupFlowsThenTriggeredAndOnChangeRules()
        {
            var onShow = new FormCustomRule { RuleName = "onShow", ProcessOnFormShow = true };
            var onChange = new FormCustomRule { RuleName = "onChange" };
            var visibility = new FormVisibilityRule { Triggers = new[] { "lstCountry" } };
            var startupFlow = new FormDataFlow();
            // RunAtStartup is set to false here, while startupFlow keeps its default settings.
            var laterFlow = new FormDataFlow { RunAtStartup = false, Triggers = new[] { "lstCountry" } };
            IFormRule[] rules = { onShow, onChange, visibility, startupFlow, laterFlow };

            // At startup (no control, true flag), onShow, the visibility rule and the default flow
            // are expected, while laterFlow and onChange are left out.
            Assert.Equal(new IFormRule[] { onShow, visibility, startupFlow }, FormRuleHandlerFactory.RulesToRun(rules, null, null, true));
            // A change of lstCountry with no rule names picks the rules triggered by that control,
            // the visibility rule and laterFlow, but not the untriggered custom rules.
            Assert.Equal(new IFormRule[] { visibility, laterFlow }, FormRuleHandlerFactory.RulesToRun(rules, "lstCountry", null, false));
            // A change of txtName picks only the custom rule named in the list; the visibility
            // rule's trigger does not match this control.
            Assert.Equal(new IFormRule[] { onChange }, FormRuleHandlerFactory.RulesToRun(rules, "txtName", new[] { "onChange" }, false));
        }

        [Fact]
        public void RulesAskTheControlsThatProduceTheirFormData()
        {
            // Both producers publish one "Done" outcome with a string item; they differ in the
            // item name and in the second boolean flag.
            var country = new Producer(new[] { new OutcomeScenarioData("Done", new DataDescription(Text, "Country", false, false, false)) });
            var name = new Producer(new[] { new OutcomeScenarioData("Done", new DataDescription(Text, "Name", false, true, false)) });
            var rule = new FormCustomRule
            {
                Inputs = new[]
                {
                    new FormCustomRuleInput { IName = "country", InputType = FormCustomRuleInputType.FormData, FormDataName = "Country" },
                    new FormCustomRuleInput { IName = "customer", InputType = FormCustomRuleInputType.FormField, FormInputName = "Name" },
                }
            };

            // The rule is wrapped in its handler by GetHandler, and the handlers are passed
            // together with the candidate producers.
            var asked = FormRuleHandlerFactory.InvolvedProducers(new[] { country, name }, new[] { FormRuleHandlerFactory.GetHandler(rule) });

            // Only the producer of "Country" is expected, which feeds the FormData input; the
            // FormField input naming "Name" does not bring in the producer of Name.
            Assert.Equal(new ISilverFormDataProducer[] { country }, asked);
        }
    }
}
