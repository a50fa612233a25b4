/*
 * Configures a form rule that runs a chosen flow. Setting FlowId looks up the flow's registration
 * through the configuration storage service. FlowInputs is then rebuilt from the registration's
 * input data, and FlowOutputs from the output data of its single outcome, keeping existing entries
 * whose names still match. BeforeRead and ReadComplete set and clear isReading around
 * deserialization, so a FlowId loaded from storage does not start a lookup that would replace the
 * stored inputs and outputs. Validation checks each input and requires that Form inputs sharing a
 * FormInputName agree on type, list and null flags.
 */
using System;
using NorbeTix.UI.Forms;
using System.Collections.Generic;
using System.Linq;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using System.ComponentModel;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework;
using DecisionsFramework.Utilities.validation.Rules;
using DecisionsFramework.SL;
using DecisionsFramework.Design.ConfigurationStorage;

namespace NorbeTix.UI.Forms
{
	[Writable]
    [ValidationRules]
    [CategoryClassification(0, "Flow Data")]
    [CategoryClassification(1, "Flow Excecution")]
    [CategoryClassification(3, "Advanced")]
    public class FormDataFlow : IFormRule, IBeforeRead, IReadComplete, INotifyPropertyChanged, IValidationSource
    {
        /// <summary>
        /// While true, FlowId changes are ignored by the handler below. It is set only between
        /// BeforeRead and ReadComplete.
        /// </summary>
        private bool isReading = false;

        public FormDataFlow()
        {
            // The object listens to its own PropertyChanged event, so any FlowId assignment that
            // raises a notification also refreshes the flow data.
            this.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
        }

        /// <summary>
        /// Updates the inputs and outputs based on what the flow is set to. 
        /// </summary>
        void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!isReading && e.PropertyName == "FlowId")
            {
                UpdateFlowData(FlowId);
            }
        }

        #region IFormRule Members

		/// <summary>
		/// IFormRule sees the flow id as the rule id and the flow inputs as the rule inputs.
		/// </summary>
		string IFormRule.RuleId
		{
			get
			{
				return FlowId;
			}
		}

		FormCustomRuleInput[] IFormRule.RuleInputs
		{
			get
			{
				return FlowInputs;
			}
		}

		/// <summary>
		/// A blank id clears both arrays straight away. On the UI thread the method restarts itself
		/// through StartSafeThread, so the synchronous service call runs off that thread. The
		/// arrays are assigned from whichever thread does the work.
		/// </summary>
		void UpdateFlowData(string ruleId)
		{
            if (String.IsNullOrWhiteSpace(ruleId))
            {
                // clear flow data values
                FlowInputs = new FormCustomRuleInput[0];
                FlowOutputs = new FormDataFlowOutput[0];
            }
			else if (SilverDispatcher.IsOnUIThread)
				SilverDispatcher.StartSafeThread<string>(UpdateFlowData, ruleId);
			else
			{
				ConfigurationStorageServiceClient sc = new ConfigurationStorageServiceClient();

				ElementRegistration reg = sc.GetByID(SilverServices.Context, ruleId);

                DataDescription[] inputs = null;
                DataDescription[] outputs = null;
                // A missing registration leaves both arrays empty. Outputs are taken only when
                // there is exactly one outcome, so with zero or several outcomes FlowOutputs
                // becomes empty.
                if (reg != null)
                {
                    inputs = reg.InputData;
                    if (reg.OutcomeData != null && reg.OutcomeData.Length == 1)
                        outputs = reg.OutcomeData[0].OutputData;
                }

                // Existing entries are kept when their name matches a new description, which
                // preserves their settings. For example, old inputs A and B with a flow that now
                // declares B and C give the old B plus a new C, and A is dropped.
                var oldInputs = FlowInputs ?? new FormCustomRuleInput[0];
                var oldOutputs = FlowOutputs ?? new FormDataFlowOutput[0];
                
                 FlowInputs = (inputs ?? new DataDescription[] { })
                    .Select(dd => oldInputs.FirstOrDefault(oi => oi.InputName == dd.Name) ?? new FormCustomRuleInput { InputDescription = dd }).ToArray();
				FlowOutputs = (outputs ?? new DataDescription[] { })
                    .Select(dd => oldOutputs.FirstOrDefault(oo => oo.OutputName == dd.Name) ?? new FormDataFlowOutput(dd)).ToArray();
			}
		}
        #endregion


        #region IBeforeRead Members

        public void BeforeRead()
        {
            this.isReading = true;
        }

        #endregion

        #region IReadComplete Members

        public void ReadComplete()
        {
            this.isReading = false;
        }

        #endregion

        #region Properties

        string flowName;
        [WritableValue]
        [EmptyStringRule]
        [PropertyClassification(10, "Flow Name", "Flow Data")]
            public string FlowName
        {
            get { return flowName; }
            set
            {
                if (flowName == value)
                    return;
                flowName = value;
                this.OnPropertyChanged("FlowName");
            }
        }

        string flowId;
        [WritableValue]
        [EmptyStringRule]
        [FormDataFlowPickerEditor]
        [PropertyClassification(20, "Flow", "Flow Data")]
        public string FlowId
        {
            get
            {
                return flowId;
            }
            set
            {
                // Only a real change raises FlowId and so starts a lookup; assigning the same id
                // again does nothing.
                if (flowId == value) return;
                flowId = value;
                OnPropertyChanged("FlowId");
            }
        }

        FormCustomRuleInput[] inputs;
        [WritableValue]
        [ArrayTypeEditor(true, true, false, true)]
        [PropertyClassification(30, "Flow Inputs", "Flow Data")]
        public FormCustomRuleInput[] FlowInputs
        {
            get
            {
                return inputs;
            }
            set
            {
                // Unlike the scalar setters, this has no equality guard, so every assignment,
                // including each rebuild in UpdateFlowData, raises a notification.
                inputs = value;
                this.OnPropertyChanged("FlowInputs");
            }
        }

        FormDataFlowOutput[] outputs;
        [WritableValue]
        [ArrayTypeEditor(true, true, false, true)]
        [PropertyClassification(40, "Flow Outputs", "Flow Data")]
        public FormDataFlowOutput[] FlowOutputs
        {
            get
            {
                return outputs;
            }
            set
            {
                outputs = value;
                this.OnPropertyChanged("FlowOutputs");
            }
        }

        string[] triggers;
        [PropertyClassification(10, "Triggers", "Advanced")]
        [WritableValue]
        [PropertyEditor("NorbeTix.UI.Forms.FormRuleTriggerEventSelector,Decisions.SL.UI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null")]
        public string[] Triggers
        {
            get { return triggers; }
            set
            {
                triggers = value;
                this.OnPropertyChanged("Triggers");
            }
        }

        /// <summary>
        /// Defaults to true, as RunOnValueChanged does on inputs.
        /// </summary>
        private bool runAtStartup = true;
        [PropertyClassification(20, "Run at Startup", "Advanced")]
        [WritableValue]
        public bool RunAtStartup
        {
            get
            {
                return runAtStartup;
            }
            set
            {
                if (runAtStartup == value)
                    return;
                runAtStartup = value;
                OnPropertyChanged("RunAtStartup");
            }
        }
        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion


        public override string ToString()
        {
            // Falls back to "Data Flow" when no name is given.
            if (!String.IsNullOrWhiteSpace(flowName))
                return flowName;
            return "Data Flow";
        }

        /// <summary>
        /// Returns an empty array, never null. Each input that fails its own validation adds a
        /// fatal issue. For Form inputs, the first description seen for each FormInputName is
        /// recorded and later ones are compared with it: two inputs both named "Customer", one a
        /// list and one not, produce one issue naming the second input.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            Dictionary<string, DataDescription> formInputs = new Dictionary<string,DataDescription>();
            if (inputs != null)
            {
                foreach (FormCustomRuleInput i in inputs)
                {
                    if (!ValidationEngine.IsValid(i))
                    {
                        issues.Add(new ValidationIssue(this, "Input Not Valid: " + i.InputName, null, BreakLevel.Fatal, "FlowInputs"));
                    }

                    if (i.InputType == FormCustomRuleInputType.Form && i.FormInputName != null)
                    {
                        if (formInputs.ContainsKey(i.FormInputName))
                        {
                            DataDescription otherDD = i.InputDescription;
                            DataDescription dd = formInputs[i.FormInputName];
                            if (otherDD.Type != dd.Type ||
                                otherDD.IsList != dd.IsList ||
                                otherDD.CanBeNull != dd.CanBeNull)
                            {
                                issues.Add(new ValidationIssue(this, "Input has declared data that is of different type but same name as other inputs: " + i.InputName, null, BreakLevel.Fatal, "FlowInputs"));
                            }
                        }
                        else
                        {
                            formInputs[i.FormInputName] = i.InputDescription;
                        }
                    }
                }
            }
            return issues.ToArray();
        }
    }
}
