using System;
using System.Collections.Generic;
using System.ComponentModel;
using DecisionsFramework.Design.Flow.Service.Execution;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.SL;
using NorbeTix.UI;
using NorbeTix.UI.Controls;

namespace Welnotec.Designers.Flows.Executioner
{
    /// <summary>
    /// A window that runs a sub flow started from a form: the flow "flowId" starts with the inputs
    /// "flowData" (DataPair[]), its forms are shown in the window, and when the flow ends the window
    /// closes and, for a completed flow, raises OnFlowExecutionCompleted with FlowCompletedInstruction set.
    /// </summary>
    public sealed class FormRunSurfaceWindow : SilverChildWindow
    {
        private readonly FormRunSurfaceController controller;
        private readonly string flowId;
        private readonly DataPair[] inputs;

        /// <param name="title">The window title; null shows the title of the form the flow shows.</param>
        public FormRunSurfaceWindow(IDictionary<string, object> flowData, string title)
        {
            if (flowData == null) throw new ArgumentNullException("flowData");

            object value;
            flowData.TryGetValue("flowId", out value);
            this.flowId = value as string;
            if (string.IsNullOrWhiteSpace(this.flowId)) throw new ArgumentException("No flow to run (flowId).", "flowData");
            flowData.TryGetValue("flowData", out value);
            this.inputs = value as DataPair[] ?? new DataPair[0];

            this.controller = new FormRunSurfaceController { RunsInWindow = true };
            this.Content = this.controller;
            this.Title = title;
            if (title == null)
                this.controller.PropertyChanged += this.OnControllerPropertyChanged;
        }

        /// <summary>The instruction the flow completed with; null until then.</summary>
        public FlowCompletedInstruction FlowCompletedInstruction { get; private set; }

        public event EventHandler OnFlowExecutionCompleted;

        public override void Show()
        {
            base.Show();
            SilverDispatcher.StartSafeThread(() =>
            {
                FlowExecutionServiceClient client = new FlowExecutionServiceClient();
                FlowExecutionStateInstruction first = client.StartFlowWithData(SilverServices.Context, this.flowId, this.inputs);
                SilverDispatcher.Send(() => this.controller.Initialize(new Dictionary<string, object> { { "formInstruction", first } }, this.OnFlowEnded));
            });
        }

        private void OnControllerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "WindowTitle")
                this.Title = this.controller.WindowTitle;
        }

        private void OnFlowEnded(FlowExecutionStateInstruction result)
        {
            this.controller.PropertyChanged -= this.OnControllerPropertyChanged;
            this.FlowCompletedInstruction = result as FlowCompletedInstruction;
            this.Close();
            if (this.FlowCompletedInstruction != null && this.OnFlowExecutionCompleted != null)
                this.OnFlowExecutionCompleted(this, EventArgs.Empty);
        }
    }
}
