/*
 * A quick-add wizard page that adds a "Send Email" step to a flow, prefilled with From, To and
 * Subject from three data-or-text pickers and a body from an editor. When Submit is called on the
 * UI thread, it restarts itself on a background thread. It then finds the step in the
 * "Communication" toolbox category through the flow edit service, reads the controls and the
 * designer through the dispatcher, and asks the designer to create the step at the target
 * location, linked from the starting step. The page also serves as the pickers' mapping context,
 * supplying the session id, starting step and data descriptions.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using Welnotec.Designers.Common.Mapping;
using Welnotec.Designers.Flows.QuickAdd;

using NorbeTix.UI;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Controls.MiniWizard;

using DecisionsFramework.SL;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.Design.Flow.StepImplementations;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Flow.CoreSteps;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.Utilities;
using DecisionsFramework.Utilities.Data;

namespace Welnotec.Designers.Flows.QuickAdd
{
    public partial class SendEmailPage : ContentStepBase, IMappingContext
    {
		/// <summary>
		/// Supplies the designer, the drop location and the link details for the step being added
		/// from.
		/// </summary>
		private FlowQuickAddContext context;

        // Flow data or text pickers.
        private FlowDataOrTextPicker pickerFrom;
        private FlowDataOrTextPicker pickerTo;
        private FlowDataOrTextPicker pickerSubject;

		public SendEmailPage(FlowQuickAddContext context)
		{
			// Required to initialize variables
			this.InitializeComponent();
			this.context = context;

            // Add mapping pickers.
            this.pickerFrom = new FlowDataOrTextPicker(this);
            // Pickers go in column 1; rows 0, 1 and 2 hold From, To and Subject in that order.
            this.pickerFrom.SetValue(Grid.ColumnProperty, 1);
            this.pickerFrom.SetValue(Grid.RowProperty, 0);
            this.LayoutRoot.Children.Add(this.pickerFrom);
            this.pickerTo = new FlowDataOrTextPicker(this);
            this.pickerTo.SetValue(Grid.ColumnProperty, 1);
            this.pickerTo.SetValue(Grid.RowProperty, 1);
            this.LayoutRoot.Children.Add(this.pickerTo);
            this.pickerSubject = new FlowDataOrTextPicker(this);
            this.pickerSubject.SetValue(Grid.ColumnProperty, 1);
            this.pickerSubject.SetValue(Grid.RowProperty, 2);
            this.LayoutRoot.Children.Add(this.pickerSubject);

            // The page starts valid, so "Add Step" needs no input first.
            this.IsValid = true;
            this.NextStepButtons = new String[] { "Add Step" };
		}

        public override void Submit(string button, UIElement view)
        {
            // Check to see if we're off the UI thread.
            if (SilverDispatcher.IsOnUIThread)
            {
                // The second pass runs off the UI thread, so the service calls below do not block
                // the UI; from here on, control access goes through SilverDispatcher.
                DecisionsFramework.SL.SilverDispatcher.StartSafeThread<string, UIElement>(this.Submit, button, view);
                return;
            }

            // Submit new property.
            try
            {
                // The page is disabled while the step is created, and the finally block re-enables
                // it even when an exception is thrown.
                SilverDispatcher.Send(() => this.IsEnabled = false);
                FlowEditServiceClient client = new FlowEditServiceClient();
                // Only the Communication category is fetched, so the step must be listed there.
                FlowStepToolboxInformation[] categoryFlowSteps = client.GetToolboxStepsInformation(
                    SilverServices.Context,
                    SessionId,
                    new String[]
                    {
                        "Communication"
                    });
                // Takes the first non-null entry whose label is exactly "Send Email"; a null array
                // or no match both end in the exception below.
                FlowStepToolboxInformation flowStep = categoryFlowSteps?.FirstOrDefault(
                    x => x != null && x.Label == "Send Email");
                if (flowStep == null)
                {
                    throw new InvalidOperationException("'Send Email' flow step not found.");
                }

                // Empty defaults, overwritten inside the dispatched delegate.
                String to = String.Empty;
                String from = String.Empty;
                String subject = String.Empty;
                String body = String.Empty;
                FlowDesigner designer = null;
                // Control values and the designer are read through the dispatcher because they
                // belong to the UI thread.
                SilverDispatcher.Send(() =>
                {
                    to = this.pickerTo.Text;
                    from = this.pickerFrom.Text;
                    subject = this.pickerSubject.Text;
                    body = this.editor.XmlText;
                    designer = NorbeTix.UI.Providers.Extenders.GetProvidedStuff<FlowDesigner>(
                        this.context.Designer);
                });

                // Add flow step to flow.
                if (designer != null)
                {
                    // Width and Height are 0, and the position comes from the context's target
                    // location. The link fields connect the new step to the port of the step the
                    // quick-add started from, and AdditionalData carries the captured email
                    // fields.
                    FlowDesigner.FlowStepCreateInformation info = new FlowDesigner.FlowStepCreateInformation()
                    {
                        StepConfigNodes = flowStep.StepNode,
                        StepConfigId = flowStep.StepId,
                        X = this.context.TargetLocation.X,
                        Y = this.context.TargetLocation.Y,
                        Width = 0,
                        Height = 0,
                        LinkFromStepId = this.context.FromStepId,
                        LinkFromStepPath = this.context.FromStepPath,
                        LinkFromStepPort = this.context.FromStepPort,
                        AdditionalData = new SendEmailStepCreationInfo()
                        {
                            To = to,
                            From = from,
                            Subject = subject,
                            Body = body
                        }
                    };
                    // Creating the step and reporting completion with the pressed button run
                    // together through the dispatcher. If no designer was found, neither happens
                    // and the page is only re-enabled.
                    SilverDispatcher.Send<FlowDesigner.FlowStepCreateInformation, string>(
                        (i, b) =>
                        {
                            designer.CreateFlowStep(i);
                            this.InvokeCompleted(b);
                        },
                        info,
                        button);
                }
            }
            finally
            {
                SilverDispatcher.Send(() => this.IsEnabled = true);
            }
        }

        // Properties.
        public string SessionId
        {
            // Used for every service call on this page.
            get { return this.context.Designer.FlowSessionId; }
        }

        public string InitialStepId
        {
            get { return this.context.FromStepId; }
        }

        public string InitialStepName
        {
            get
            {
                FlowDesigner designer = NorbeTix.UI.Providers.Extenders.GetProvidedStuff<FlowDesigner>(this.context.Designer);
                // Returns "n/a" when the designer or step is not found or the step has a blank
                // name.
                FlowComponent step = designer?.GetFlowStepById(this.InitialStepId);
                return (step != null && step.DisplayData != null && !string.IsNullOrWhiteSpace(step.DisplayData.StepName)) ? step.DisplayData.StepName : "n/a";
            }
        }

        public string CurrentStepId { get; set; }

        public string CurrentStepName
        {
            get { throw new NotImplementedException(); }
        }

        // Methods.
        public string GetInputMappingContext(string stepId)
        {
            throw new NotImplementedException();
        }

        public bool HasOutputMappings
        {
            get { throw new NotImplementedException(); }
        }

        public string GetOutputMappingContext(string stepId)
        {
            throw new NotImplementedException();
        }

        public DataDescription[] GetDataDescriptions(string stepId, string path, DataDescriptionType dataType)
        {
            FlowEditServiceClient client = new FlowEditServiceClient();
            // A null or blank path asks for the step's top-level data descriptions; any other path
            // asks for the descriptions nested under it.
            return String.IsNullOrWhiteSpace(path) ?
                client.GetDataDescriptionsForStep(SilverServices.Context, this.SessionId, stepId, dataType) :
                client.GetSubDataDescriptionsForStep(SilverServices.Context, this.SessionId, stepId, path, dataType);
        }
	}
}
