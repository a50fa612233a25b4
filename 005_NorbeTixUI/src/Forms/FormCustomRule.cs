/*
 * Holds the settings of one custom validation rule on a form: the chosen rule, its inputs,
 * triggers, target controls, outcomes, and how missing inputs or rule errors are reported. The
 * constructor subscribes the object to its own PropertyChanged event, so assigning a new RuleId
 * reloads the input list from configuration storage. Between BeforeRead and ReadComplete, the
 * isReading flag suppresses that reload. The reload keeps existing inputs whose names still match.
 * GetValidationIssues checks each input and reports inputs mapped to the same form data name with
 * conflicting types.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DecisionsFramework;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.SL;
using DecisionsFramework.Utilities.validation.Rules;

namespace NorbeTix.UI.Forms
{
    [ValidationRules]
    [CategoryClassification(0, "Rule Data")]
    [CategoryClassification(1, "Rule Excecution")]
    [CategoryClassification(3, "Advanced")]
    [Writable]
    public class FormCustomRule : IFormRule, IBeforeRead, IReadComplete, INotifyPropertyChanged, IValidationSource
    {
        /// <summary>
        /// Exposes the same array as Inputs, so IFormRule callers see the current inputs, including
        /// null before any are set.
        /// </summary>
        FormCustomRuleInput[] IFormRule.RuleInputs { get { return this.Inputs; } }
        /// <summary>
        /// Set by BeforeRead and cleared by ReadComplete; while true, a RuleId change does not
        /// rebuild Inputs, so inputs read together with the rule are not replaced.
        /// </summary>
        bool isReading = false;
        public FormCustomRule()
        {
            // Self-subscription is what makes a RuleId change, raised through
            // OnPropertyChanged(string), reach UpdateInputData.
            PropertyChanged += OnPropertyChanged;
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only RuleId triggers the reload; its setter returns early on an unchanged value, so
            // assigning the same ID again does nothing here.
            if (!isReading && e.PropertyName == "RuleId")
            {
                this.UpdateInputData(this.RuleId);
            }
        }
        private void UpdateInputData(string ruleId)
        {
            // An empty or whitespace ID clears the inputs to an empty array, not null.
            if (string.IsNullOrWhiteSpace(ruleId))
            {
                Inputs = new FormCustomRuleInput[0];
                return;
            }
            // On the UI thread the method hands itself and the same ID to
            // SilverDispatcher.StartSafeThread and returns, so the service call below is not made
            // directly here.
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartSafeThread(UpdateInputData, ruleId);
                return;
            }

            ConfigurationStorageServiceClient client = new ConfigurationStorageServiceClient();
            // An unknown ID yields a null registration, inputData stays null, and Inputs becomes
            // an empty array.
            ElementRegistration reg = client.GetByID(SilverServices.Context, ruleId);
            DataDescription[] inputData = null;
            if (reg != null)
                inputData = reg.InputData;

            // Old inputs are reused by InputName: with old inputs A and B and rule data A and C,
            // the result is the old A with its settings plus a new C, and B is dropped; the order
            // follows the rule's data.
            FormCustomRuleInput[] oldInputs = this.Inputs ?? new FormCustomRuleInput[0];
            this.Inputs = (inputData ?? new DataDescription[0]).Select(dd =>
                {
                    FormCustomRuleInput input = oldInputs.FirstOrDefault(oi => oi.InputName == dd.Name);
                    if (input == null)
                    {
                        // A new input carries only its description; every other setting keeps its
                        // default.
                        input = new FormCustomRuleInput()
                        {
                            InputDescription = dd
                        };
                    }
                    return input;
                }).ToArray();
        }

        public void BeforeRead()
        {
            // After this call, RuleId assignments leave Inputs untouched until ReadComplete.
            isReading = true;
        }

        public void ReadComplete()
        {
            // Clearing the flag triggers no reload by itself; the inputs read stay as they are.
            isReading = false;
        }

        string ruleName;
        string ruleId;
        BreakLevel breakLevel = BreakLevel.Break;
        bool processOnAllOutcomes = true;
        bool processOnFormShow = false;
        string[] applyToControls;
        FormCustomRuleInput[] inputs;
        string[] triggers;
        string[] processForOutcomes;
        string missingRuleInputsMessage;
        string ruleExceptionMessage;
        /// <summary>
        /// Also the ToString fallback when RuleName is empty.
        /// </summary>
        string validationBreakText = "Validation Rule Broken";
        /// <summary>
        /// Missing inputs default to ValidationWarn, while rule exceptions on the next line default
        /// to ValidationError.
        /// </summary>
        CustomRuleNonHandledBehavior missingRuleInputsBehavior = CustomRuleNonHandledBehavior.ValidationWarn;
        CustomRuleNonHandledBehavior ruleExceptionBehavior = CustomRuleNonHandledBehavior.ValidationError;
        bool appendRuleException = true;

        [WritableValue]
        [EmptyStringRule()]
        [PropertyClassification(new string[] { "Rule Data" }, 0)]
        public string RuleName
        {
            get { return this.ruleName; }
            set
            {
                bool autoUpdate = false;
                // Messages are regenerated only when the current missing-inputs message still
                // contains the old name or no message exists yet. Example: name Age with message
                // "Missing rule inputs for: Age", renamed to Years, rewrites both messages; a
                // hand-written message without Age is kept.
                if (this.ruleName != null && this.missingRuleInputsMessage != null && this.missingRuleInputsMessage.Contains(this.ruleName))
                    autoUpdate = true;
                if (this.missingRuleInputsMessage == null)
                    autoUpdate = true;
                this.ruleName = value;
                // A null new name leaves both messages unchanged. The exception message is
                // rewritten on the strength of the missing-inputs check alone.
                if (autoUpdate && value != null)
                {
                    this.missingRuleInputsMessage = "Missing rule inputs for: " + value;
                    this.ruleExceptionMessage = "Error running rule: " + value;
                }
                // All three notifications are raised on every set, even when nothing changed.
                OnPropertyChanged("RuleName");
                OnPropertyChanged("MissingRuleInputsMessage");
                OnPropertyChanged("RuleExceptionMessage");
            }
        }
        [WritableValue]
        [FormRulePickerEditor]
        [PropertyClassification(1, "Rule", "Rule Data")]
        [EmptyStringRule()]
        public string RuleId
        {
            get { return this.ruleId; }
            set
            {
                // The early return keeps an identical ID from raising RuleId and reloading Inputs.
                if (this.ruleId == value)
                    return;
                this.ruleId = value;
                OnPropertyChanged("RuleId");
            }
        }
        [WritableValue]
        [PropertyEditor("NorbeTix.UI.Forms.FormRuleTriggerEventSelector,Decisions.SL.UI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null")]
        [PropertyClassification(30, "Triggers", "Rule Data")]
        public string[] Triggers
        {
            get { return this.triggers; }
            set
            {
                // There is no equality check, so every assignment raises a notification.
                this.triggers = value;
                OnPropertyChanged("Triggers");
            }
        }
        [WritableValue]
        [PropertyClassification(new string[] { "Rule Data" }, 2)]
        [LongTextPropertyEditor(100)]
        public string ValidationBreakText
        {
            get { return this.validationBreakText; }
            set
            {
                if (this.validationBreakText == value)
                    return;
                this.validationBreakText = value;
                OnPropertyChanged("ValidationBreakText");
            }
        }
        [WritableValue]
        [PropertyClassification(new string[] { "Rule Data" }, 3)]
        public BreakLevel BreakLevel
        {
            get { return this.breakLevel; }
            set
            {
                if (this.breakLevel == value)
                    return;
                this.breakLevel = value;
                OnPropertyChanged("BreakLevel");
            }
        }
        [WritableValue]
        [PropertyEditor("NorbeTix.UI.Forms.FormRuleControlsChecklistEditor,Decisions.SL.UI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null")]
        [PropertyClassification(new string[] { "Rule Data" }, 4)]
        public string[] ApplyToControls
        {
            get { return this.applyToControls; }
            set { this.applyToControls = value;
                OnPropertyChanged("ApplyToControls");
            }
        }
        [WritableValue]
        [ArrayTypeEditor(true, true, false, true )]
        [PropertyClassification(new string[] { "Rule Data" }, 5)]
        public FormCustomRuleInput[] Inputs
        {
            get { return this.inputs; }
            // Notifying Inputs does not rebuild anything; only RuleId does.
            set { this.inputs = value;
                OnPropertyChanged("Inputs");
            }
        }

        [WritableValue]
        [PropertyClassification(new string[] { "Rule Excecution" }, "Run Rule On Form Show", 7)]
        public bool ProcessOnFormShow
        {
            get { return this.processOnFormShow; }
            set
            {
                this.processOnFormShow = value;
                OnPropertyChanged("ProcessOnFormShow");
            }
        }
        [WritableValue]
        [PropertyClassification(new string[] { "Rule Excecution" }, "Run Rule On All Outcomes", 8)]
        public bool ProcessOnAllOutcomes
        {
            get { return this.processOnAllOutcomes; }
            set { this.processOnAllOutcomes = value;
                OnPropertyChanged("ProcessOnAllOutcomes");
                // ProcessForOutcomes is also announced because its BooleanPropertyHidden attribute
                // names this property.
                OnPropertyChanged("ProcessForOutcomes");
            }
        }
        [WritableValue]
        [PropertyEditor("NorbeTix.UI.Forms.FormRuleOutcomeChecklistEditor,Decisions.SL.UI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null")]
        [PropertyClassification(new string[] { "Rule Excecution" }, "Run Rule For Outcomes", 9)]
        [BooleanPropertyHidden("ProcessOnAllOutcomes")]
        public string[] ProcessForOutcomes
        {
            get { return this.processForOutcomes; }
            set
            {
                this.processForOutcomes = value;
                OnPropertyChanged("ProcessForOutcomes");
            }
        }

        // ADVANCED SETTINGS
        [WritableValue]
        [PropertyClassification(new string[] { "Advanced" }, "Rule Exception Behavior", 30)]
        public CustomRuleNonHandledBehavior RuleExceptionBehavior
        {
            get { return this.ruleExceptionBehavior; }
            set { this.ruleExceptionBehavior = value;
                OnPropertyChanged("RuleExceptionBehavior");
                // RuleExceptionMessage is announced too because its PropertyHiddenByValue
                // attribute refers to this property.
                OnPropertyChanged("RuleExceptionMessage");
            }
        }
        [WritableValue]
        [PropertyHiddenByValue("RuleExceptionBehavior", CustomRuleNonHandledBehavior.Ignore, true)]
        [PropertyClassification(new string[] { "Advanced" }, "Rule Exception Message", 40)]
        public string RuleExceptionMessage
        {
            get { return this.ruleExceptionMessage; }
            set { this.ruleExceptionMessage = value;
                OnPropertyChanged("RuleExceptionMessage");
            }
        }
        [WritableValue]
        [PropertyHiddenByValue("RuleExceptionBehavior", CustomRuleNonHandledBehavior.Ignore, true)]
        [PropertyClassification(new string[] { "Advanced" }, "Append Server Exception Message", 50)]
        public bool AppendRuleException
        {
            get { return this.appendRuleException; }
            set
            {
                if (this.appendRuleException == value)
                    return;
                this.appendRuleException = value;
                OnPropertyChanged("AppendRuleException");
            }
        }
        [WritableValue]
        [PropertyClassification(new string[] { "Advanced" }, "Inputs Missing Behavior", 10)]
        public CustomRuleNonHandledBehavior MissingRuleInputsBehavior
        {
            get { return this.missingRuleInputsBehavior; }
            set { this.missingRuleInputsBehavior = value;
                OnPropertyChanged("MissingRuleInputsBehavior");
                // MissingRuleInputsMessage is announced because its PropertyHiddenByValue
                // attribute refers to this property.
                OnPropertyChanged("MissingRuleInputsMessage");
            }
        }
        [WritableValue]
        [PropertyHiddenByValue("MissingRuleInputsBehavior", CustomRuleNonHandledBehavior.Ignore, true)]
        [PropertyClassification(new string[] { "Advanced" }, "Inputs Missing Message", 20)]
        public string MissingRuleInputsMessage
        {
            get { return this.missingRuleInputsMessage; }
            set { this.missingRuleInputsMessage = value;
                OnPropertyChanged("MissingRuleInputsMessage");
            }
        }

        #region INotifyPropertyChanged Members
        /// <summary>
        /// Occurs when a property is changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Event raiser.
        /// </summary>
        /// <param name="propertyName">Name of the property that changed.</param>
        private void OnPropertyChanged(string propertyName)
        {
            // Because the constructor has subscribed, every call here also runs the private
            // handler that watches RuleId.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        public override string ToString()
        {
            // A name is checked with IsNullOrEmpty, so a whitespace-only name is still returned as
            // is.
            if (!string.IsNullOrEmpty(ruleName))
                return ruleName;

            // Example: no name and break text of spaces gives "Custom Rule"; with the default text
            // it gives "Validation Rule Broken".
            return string.IsNullOrWhiteSpace(validationBreakText) ? "Custom Rule" : this.validationBreakText;
        }

        #region IValidationSource Members
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            // Maps each form input name to the description of the first input that used it.
            Dictionary<string, DataDescription> inputTypes = new Dictionary<string, DataDescription>();
            if (this.inputs != null)
            {
                foreach (FormCustomRuleInput c in this.inputs)
                {
                    // Each input is validated on its own; an invalid one adds a Break issue but is
                    // still checked for name conflicts.
                    if (!ValidationEngine.IsValid(c))
                    {
                        issues.Add(new ValidationIssue(this, "Input Not Valid: " + c.InputName, null, BreakLevel.Break, "Inputs"));
                    }
                    // Only InputData inputs with a form name take part in the type comparison.
                    if (c.InputType == FormCustomRuleInputType.InputData && c.FormInputName != null)
                    {
                        if (inputTypes.ContainsKey(c.FormInputName))
                        {
                            DataDescription localDataEntry = c.InputDescription;
                            DataDescription fBlockDataEntry = inputTypes[c.FormInputName];
                            // Later inputs are compared with the first one stored. Example: two
                            // inputs mapped to Customer, one string and one int, give an issue for
                            // the second; equal types with different IsList or CanBeNull also give
                            // one.
                            if (localDataEntry.Type != fBlockDataEntry.Type || localDataEntry.IsList != fBlockDataEntry.IsList || localDataEntry.CanBeNull != fBlockDataEntry.CanBeNull)
                            {
                                issues.Add(new ValidationIssue(this, "Input has declared data that is of different type but same name as other inputs: " + c.InputName, null, BreakLevel.Break, "Inputs"));

                            }
                        }
                        else
                        {
                            // The first description for a name is the one all later inputs are
                            // compared against.
                            inputTypes[c.FormInputName] = c.InputDescription;
                        }
                    }
                }
                
            }
            // Empty when Inputs is null or nothing failed.
            return issues.ToArray();
        }
        #endregion
    }
}
