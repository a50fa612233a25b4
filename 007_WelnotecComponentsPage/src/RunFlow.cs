/*
 * Provides a configurable button that runs a designer-chosen flow when clicked and reports that
 * flow as an element usage. FlowId feeds both GetElementUsages and the click handler. The click
 * path checks the id, then hands the run request to the designer service through the async invoker
 * and the UI dispatcher.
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

    public class RunFlow : ConfigurableButton
    {
        private string flowId;
        [WritableValue]
        [PropertyClassification(0, "Flow", new string[]{ 
                "Flow Settings"})]
        [RequiredProperty("Flow Id can not be null")]
        [ElementRegistrationPickerEditor(new ElementType[] { ElementType.Flow })]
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
            // Base usages may be null, so an empty array takes their place, and the flow usage is
            // appended only when FlowId has non-whitespace text. For example, with no base usages
            // and FlowId "abc", the result has one entry with ToEntityId "abc" and Role "Flow";
            // with FlowId "  ", the result is empty.
            var usages = new List<ElementUsageData>(base.GetElementUsages() ?? new ElementUsageData[]{});

            if (!String.IsNullOrWhiteSpace(this.FlowId))
                usages.Add(new ElementUsageData() {ToEntityId = this.FlowId, Role = "Flow"});

            return usages.ToArray();
        }
        public RunFlow()
        {
            // Default caption and plain-button style, set when the button is constructed.
            this.Text = "Run Flow";
            this.SelectedButtonType = ButtonType.Button;

        }

        public override void OnConfigurableButtonClicked(object sender, RoutedEventArgs e)
        {
            // Only null is rejected here, so an empty or whitespace id passes this check and
            // reaches RunFlow unchanged.
            if (this.FlowId == null)
                throw new Exception("Flow Id cannot be null");
            
            Welnotec.Core.Helpers.SilverInvoker.SafeExecuteAsync(delegate()
            {
                // The RunFlow call is marshalled through SilverDispatcher.Send inside the delegate
                // given to SafeExecuteAsync, and it passes null as its second argument.
                SilverDispatcher.Send(delegate()
                {
                    LocalServicesHelper.DesignerService.RunFlow(this.FlowId, null);
                });
            });
        }
    }
}
