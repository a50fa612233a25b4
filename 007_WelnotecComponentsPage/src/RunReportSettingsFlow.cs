/*
 * Provides a configurable button that starts a designer-chosen flow and merges the flow's result
 * data into the hosting page's context. On load it looks up its provided PageContext and turns off
 * hit testing when there is none, so mouse clicks only arrive when OnReceiveResult has a context
 * to write into. A click reads the flow's inputs on a worker thread and starts the flow only if it
 * takes none. The returned instruction goes back through the dispatcher, and completed results
 * update the context data and announce a folder change.
 */
namespace Welnotec.Components.Page
{
    using System;
    using System.Windows;
    using DecisionsFramework.Design.ConfigurationStorage.Attributes;
    using System.Windows.Controls;
    using Welnotec.Components.Page.Components;
    using Welnotec.Core.Helpers;
    using DecisionsFramework.Design;
    using System.Collections.Generic;
    using Welnotec.Editors.Attributes;
    using DecisionsFramework.SL;
    using DecisionsFramework.Design.Properties.Attributes;
    using DecisionsFramework.Design.Properties;
    using DecisionsFramework.Design.Properties.Attributes.Editors;
    using Welnotec.Editors;
    using NorbeTix.UI.LocalServices;
    using NorbeTix.UI;
    using DecisionsFramework.ServiceLayer.Services.Folder;
    using NorbeTix.UI.Providers;
    using DecisionsFramework.Design.Properties.Attributes.Editors.SchemaWithOperator;
    using DecisionsFramework.Design.ComponentModel;
    using NorbeTix.UI.Forms;
    using DecisionsFramework.Utilities;
    using DecisionsFramework.Design.Flow.Service.Execution;
    using DecisionsFramework.Design.Flow.Mapping;
    using DecisionsFramework.ServiceLayer.Services.ContextData;
    using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
    using DecisionsFramework.Utilities.Messaging;
    using DecisionsFramework.Interface.Services;
    using Extenders = NorbeTix.UI.Extenders;

    public class RunReportSettingsFlow : ConfigurableButton
    {
        private string flowId;
        private PageContext context;
        [PropertyClassification(0, "Flow", new string[]{ 
                "Flow Settings"})]
        [ElementRegistrationPickerEditor(new ElementType[] { ElementType.Flow })]
        [WritableValue]
        [RequiredProperty("Flow Id can not be null")]
        public string FlowId
        {
            get { return this.flowId; }
            set
            {
                this.flowId = value;
                OnPropertyChanged("FlowId");

            }
        }

        public override ElementUsageData[] GetElementUsages()
        {
            // Uses the same merge as the plain run-flow button: null base usages become empty, and
            // a Flow usage is added only for a non-blank FlowId.
            var usages = new List<ElementUsageData>(base.GetElementUsages() ?? new ElementUsageData[]{});

            if (!String.IsNullOrWhiteSpace(this.FlowId))
                usages.Add(new ElementUsageData() {ToEntityId = this.FlowId, Role = "Flow"});

            return usages.ToArray();
        }
        public RunReportSettingsFlow()
        {
            this.Text = "Run Flow";
            this.SelectedButtonType = ButtonType.Button;

            // The context lookup happens in Loaded, so context stays null until the control has
            // loaded.
            this.Loaded += new RoutedEventHandler(MyRunFlow_Loaded);
        }

        void MyRunFlow_Loaded(object sender, RoutedEventArgs e)
        {
            this.context = Extenders.GetProvidedStuff<PageContext>(this);
            if (this.context == null)
                this.IsHitTestVisible = false;

        }

        public override void OnConfigurableButtonClicked(object sender, RoutedEventArgs e)
        {
            if (this.FlowId == null)
                throw new Exception("Flow Id cannot be null");

            // The service calls run on a worker thread, and only the result handling returns to
            // the dispatcher through SilverDispatcher.Send.
            SilverDispatcher.StartThread(() =>
                {
                    FlowExecutionServiceClient service = new FlowExecutionServiceClient();
                    FlowExecutionServiceClient clientResolver = new FlowExecutionServiceClient();

                    DataDescription[] flowInputs = clientResolver.GetFlowInputs(SilverServices.Context, this.FlowId);
                    // The flow starts only when GetFlowInputs returns no inputs; a flow that needs
                    // inputs is neither started nor reported, so the click has no visible effect.
                    if (ArrayUtilities.IsEmpty(flowInputs))
                    {
                        FlowExecutionStateInstruction instruction = service.StartFlow(SilverServices.Context, this.FlowId);
                        SilverDispatcher.Send<FlowExecutionStateInstruction>(this.OnReceiveResult, instruction);
                    }
                });
        }

        private void OnReceiveResult(FlowExecutionStateInstruction result)
        {
            // Called for every received instruction, before the completed check and independent of
            // it.
            LocalServicesHelper.DesignerService.RunFlow(this.FlowId, null);

            if (result is FlowCompletedInstruction)
            {
                // A null ResultData is treated as empty. Each pair overwrites or adds a key:
                // context data {Count=1} with results [Count=2, Region=N] ends as {Count=2,
                // Region=N}.
                foreach (DataPair data in ((FlowCompletedInstruction)result).ResultData ?? new DataPair[] {})
                {
                    if (this.context.Data.ContainsKey(data.Name))
                    {
                        // Update local data with the same names or add new ones
                        this.context.Data[data.Name] = data.OutputValue;
                    }
                    else
                    {
                        this.context.Data.Add(data.Name, data.OutputValue);
                    }
                }

                // Listeners on the folder notification bus learn that the page's folder changed,
                // but only for completed flows.
                INotificationBus publisher = NotificationBusRepository.GetBus(KnownNotificationBuses.FolderNotificationBus);
                publisher.Send(new FolderChangedMessage(){FolderId = this.context.FolderId});
            }
        }
    }
}
