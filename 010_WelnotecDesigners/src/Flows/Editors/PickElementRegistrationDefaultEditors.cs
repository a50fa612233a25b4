/*
 * Concrete create-or-pick default editors, one for each of these element types: form, end form,
 * flow and rule. The two form editors pass PARAM_OutcomesValidation with the value REQUIRED to the
 * designer they open. The flow and rule editors keep the base class's null parameters.
 */
using System.Collections.Generic;

using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;

namespace Welnotec.Designers.Flows.Editors
{
    public sealed class PickFormDefaultEditor : PickElementRegistrationDefaultEditor
    {
        public PickFormDefaultEditor()
            : base(ElementType.Form)
        { }

        /// <summary>
        /// Passed to the host's OpenDesigner after a new form is created from this step.
        /// </summary>
        protected override System.Collections.Generic.KeyValuePair<string, string>[] GetDesignerParameters()
        {
            return new System.Collections.Generic.KeyValuePair<string, string>[] { new System.Collections.Generic.KeyValuePair<string, string>("PARAM_OutcomesValidation", "REQUIRED") };
        }
    }

    public sealed class PickEndFormDefaultEditor : PickElementRegistrationDefaultEditor
    {
        public PickEndFormDefaultEditor()
            : base(ElementType.EndForm)
        { }

        /// <summary>
        /// Gives end forms the same outcome-validation parameter as forms.
        /// </summary>
        protected override System.Collections.Generic.KeyValuePair<string, string>[] GetDesignerParameters()
        {
            return new System.Collections.Generic.KeyValuePair<string, string>[] { new System.Collections.Generic.KeyValuePair<string, string>("PARAM_OutcomesValidation", "REQUIRED") };
        }
    }

    public sealed class PickFlowDefaultEditor : PickElementRegistrationDefaultEditor
    {
        public PickFlowDefaultEditor()
            : base(ElementType.Flow)
        { }
    }

    public sealed class PickRuleDefaultEditor : PickElementRegistrationDefaultEditor
    {
        public PickRuleDefaultEditor()
            : base(ElementType.Rule)
        { }
    }
}
