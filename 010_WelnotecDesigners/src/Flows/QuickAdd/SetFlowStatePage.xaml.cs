/*
 * A quick-add wizard page that adds a "Set State" step to a flow, with the state value taken from
 * a single data-or-text picker. When Submit is called on the UI thread, it restarts itself on a
 * background thread. It then finds the step in the "Flow Management" or "Data" toolbox categories,
 * reads the picker and the designer through the dispatcher, and asks the designer to create the
 * step at the target location, linked from the starting step. The page is also the picker's
 * mapping context, answering session, starting-step and data-description queries through the flow
 * edit service.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using Welnotec.Designers.Common.Mapping;
using Welnotec.Designers.Flows.QuickAdd;

using NorbeTix.UI;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Controls.MiniWizard;

using DecisionsFramework.SL;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.Design.Flow.StepImplementations;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.Utilities;
using DecisionsFramework.Utilities.Data;

namespace Welnotec.Designers.Flows.QuickAdd
{
    public partial class SetFlowStatePage : ContentStepBase, IMappingContext
    {
		/// <summary>
		/// Source of the designer, target location and link details used when the step is created.
		/// </summary>
		private FlowQuickAddContext context;

        // Flow data or text pickers.
        private FlowDataOrTextPicker pickerState;

		public SetFlowStatePage(FlowQuickAddContext context)
		{
			// Required to initialize variables
			this.InitializeComponent();
			this.context = context;

            // Add mapping pickers.
            this.pickerState = new FlowDataOrTextPicker(this);
            // The single picker sits in column 1, row 0 of the layout grid.
            this.pickerState.SetValue(Grid.ColumnProperty, 1);
            this.pickerState.SetValue(Grid.RowProperty, 0);
            this.LayoutRoot.Children.Add(this.pickerState);

            // Valid from the start, so the step can be added with an empty state.
            this.IsValid = true;
            this.NextStepButtons = new String[] { "Add Step" };
		}

        public override void Submit(string button, UIElement view)
        {
            // Check to see if we're off the UI thread.
            if (SilverDispatcher.IsOnUIThread)
            {
                // The service calls need to run off the UI thread, so Submit reruns itself on a
                // background thread and the second pass continues below.
                DecisionsFramework.SL.SilverDispatcher.StartSafeThread<string, UIElement>(this.Submit, button, view);
                return;
            }

            // Submit new property.
            try
            {
                // Paired with the finally block, which re-enables the page even if lookup or
                // creation throws.
                SilverDispatcher.Send(() => this.IsEnabled = false);
                FlowEditServiceClient client = new FlowEditServiceClient();
                client.GetToolboxCategories(SilverServices.Context, SessionId, new String[] { "Flow Management" });
                // Both categories are searched, and the first matching entry in the returned order
                // wins.
                FlowStepToolboxInformation[] categoryFlowSteps = client.GetToolboxStepsInformation(
                    SilverServices.Context,
                    SessionId,
                    new String[]
                    {
                        "Flow Management",
                        "Data"
                    });
                // A match needs a non-null entry labelled exactly "Set State"; otherwise the
                // exception below ends Submit.
                FlowStepToolboxInformation flowStep = categoryFlowSteps?.FirstOrDefault(
                    x => x != null && x.Label == "Set State");
                if (flowStep == null)
                {
                    throw new InvalidOperationException("'Set State' flow step not found.");
                }

                // Overwritten with the picker text inside the dispatched delegate.
                String state = String.Empty;
                FlowDesigner designer = null;
                // The picker and designer are UI-thread objects, so they are read through the
                // dispatcher.
                SilverDispatcher.Send(() =>
                {
                    state = this.pickerState.Text;
                    designer = NorbeTix.UI.Providers.Extenders.GetProvidedStuff<FlowDesigner>(
                        this.context.Designer);
                });
                                
                // Add flow step to flow.
                if (designer != null)
                {
                    // The new step has zero size, sits at the context's target location and is
                    // linked from the originating step's path and port.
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
                        AdditionalData = new InvokeMethodStepCreationInfo()
                        {
                            Params = new DataPair[]
                            {
                                new DataPair()
                                {
                                    // The picker text is passed as one parameter named "state" in
                                    // the step's creation data.
                                    Name = "state",
                                    OutputValue = state
                                }
                            }
                        }
                    };
                    // The step is created and completion is reported with the pressed button
                    // through the dispatcher. A missing designer skips both, leaving only the
                    // re-enable.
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
            // Session id shared by Submit and the data-description lookups.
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
                FlowComponent step = designer?.GetFlowStepById(this.InitialStepId);
                // Falls back to "n/a" when the designer, the step or a non-blank step name is
                // missing.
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
            // A blank path gives the step's top-level data descriptions, while a non-blank one
            // gives those beneath that path.
            return String.IsNullOrWhiteSpace(path) ?
                client.GetDataDescriptionsForStep(SilverServices.Context, this.SessionId, stepId, dataType) :
                client.GetSubDataDescriptionsForStep(SilverServices.Context, this.SessionId, stepId, path, dataType);
        }
	}
}
