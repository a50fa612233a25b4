using System;
using System.Collections.Generic;
using System.Linq;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using NorbeTix.UI.Forms;
using Welnotec.Designers.Forms.Runtime;
using Xunit;

// Mono 6.8 at times crashes (SIGSEGV) when test classes load the client's types on parallel threads.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Welnotec.Designer.Tests
{
    /// <summary>
    /// The inputs a form's validation or visibility rule is run with: one value per rule input, in
    /// the rule's order, taken from the form control's data, the form's input data or the postback
    /// buttons; an input the form has no value for is still sent, empty.
    /// </summary>
    public class FormRuleInputsTests : BaseFormRuleHandler
    {
        public override FormCustomRuleInput[] Inputs { get { return new FormCustomRuleInput[0]; } }

        protected override DataPair[] InternalRun(IDictionary<string, object> rawData, string flowTrackingId)
        {
            throw new NotSupportedException();
        }

        private static FormCustomRuleInput Input(string name, FormCustomRuleInputType type, string source = null)
        {
            return new FormCustomRuleInput { IName = name, InputType = type, FormDataName = source, FormInputName = source };
        }

        [Fact]
        public void RuleInputsComeFromTheFormInRuleOrder()
        {
            var rawData = new Dictionary<string, object>
            {
                { "txtAge", 42 },
                { "Customer", "ACME" },
                { "___postbackButtons", new[] { "Save", "Submit" } },
            };
            DataPair[] pairs = GetInputData(rawData, new[]
            {
                Input("age", FormCustomRuleInputType.FormData, "txtAge"),
                Input("missing", FormCustomRuleInputType.FormData, "txtNone"),
                Input("customer", FormCustomRuleInputType.FormField, "Customer"),
                Input("button", FormCustomRuleInputType.PostBack),
                Input("buttons", FormCustomRuleInputType.PostBackCollection),
            });

            Assert.Equal(new[] { "age", "missing", "customer", "button", "buttons" }, pairs.Select(p => p.Name));
            Assert.Equal(42, pairs[0].OutputValue);
            Assert.Null(pairs[1].OutputValue);
            Assert.Equal("ACME", pairs[2].OutputValue);
            Assert.Equal("Submit", pairs[3].OutputValue);
            Assert.Equal(new[] { "Save", "Submit" }, (string[])pairs[4].OutputValue);
        }
    }
}
