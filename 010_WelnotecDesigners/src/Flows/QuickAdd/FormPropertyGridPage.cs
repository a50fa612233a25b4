/*
 * A quick-add wizard page, built on the property grid page base, for a form step in the flow
 * designer. It keeps the designer and the flow session, flow and step ids it was created with, and
 * offers "Pick Form" and "Done" buttons. On submit the base handling always runs first. For "Pick
 * Form" it then opens an element picker restricted to form registrations, aimed at the stored
 * step.
 */
using NorbeTix.UI.Core;
using NorbeTix.UI.Controls.MiniWizard;

using DecisionsFramework.Design.Flow;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Types;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;

using Welnotec.Designers.Flows.Editors;
using Welnotec.Designers.Flows;

namespace Welnotec.Designers.Flows.QuickAdd
{
    public class FormPropertyGridPage : PropertyGridPage
    {
        // Fields.
        FlowDesigner designer;
        /// <summary>
        /// The three ids are passed on to the element picker so it acts on this flow session and
        /// step.
        /// </summary>
        string flowSessionId;
        string flowId;
        string flowStepId;

        // Constructors.
        public FormPropertyGridPage(
            FlowQuickAddContext context,
            FlowDesigner designer,
            string flowSessionId,
            string flowId,
            string stepId, 
            ContextBuilder contextBuilder) :
            base(context, stepId, contextBuilder, false)
        {
            this.designer = designer;
            this.flowSessionId = flowSessionId;
            this.flowId = flowId;
            // The same step id also goes to the base constructor.
            this.flowStepId = stepId;
            // Setup buttons.
            this.NextStepButtons = new[] { "Pick Form", "Done" };
        }

        // Methods.
        public override void Submit(string button, System.Windows.UIElement view)
        {
            base.Submit(button, view);

            // Button text is compared exactly; "Done" gets only the base handling.
            if (button == "Pick Form")
            {
                PickElementRegistrationEditor refTypePicker = new PickElementRegistrationEditor();
                // The registration type is the enum member's name as text, which limits the picker
                // to forms.
                refTypePicker.Initialize(
                    this.designer,
                    null,
                    new ElementRegistrationEditorInformation()
                    {
                        FlowId = flowId,
                        FlowSessionId = flowSessionId,
                        FlowStepId = flowStepId,
                        RegistrationType = ElementType.Forms.ToString(),
                    });
                refTypePicker.Execute(this.designer);
            }
        }
    }
}
