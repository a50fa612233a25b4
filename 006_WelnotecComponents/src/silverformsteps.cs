/*
 * A form component that hosts a step-list control and fills it from form data: the name of the
 * current step and, unless static items are configured, the list of step names. The two data-name
 * properties fall back to names built from DataName when left blank, so each always yields a
 * usable key. InputData declares which keys the form should supply. ConsumeData then looks up
 * those same keys in the incoming dictionary and pushes the values into the hosted control. In
 * static mode the designer-entered Items are used instead of a data input, and GetValidationIssues
 * checks that whichever source is selected is actually configured.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DecisionsFramework;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.ServiceLayer.Services.Context;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Core;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Utilities;
using System.Windows.Controls;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Utilities;
using System.Windows.Ink;
using System.Windows;
using NorbeTix.UI.Dialogs;


namespace Welnotec.Components
{
    [SilverComponent("Form Steps")]
    public class SilverFormSteps: 
        ContentBase<FormStepsControl>, 
        ISilverFormDataConsumer
    {
        /// <summary>
        /// Null or empty means "use the derived default" in the getter below.
        /// </summary>
        private string currentStepDataName;
        public SilverFormSteps(): base(new Size(200, 300))
        {
        }
        
        [WritableValue]
        [PropertyClassification(1, "Selected Item DataName", new string[]{"Input Data"})]
        public string CurrentStepDataName 
        { 
            get 
            {
                // When unset, the result is "Selected Item " plus DataName; for example, DataName
                // "Order" gives "Selected Item Order".
                if (string.IsNullOrEmpty(currentStepDataName))
                    return "Selected Item " + this.DataName;
                else
                    return currentStepDataName;
            }
            set { currentStepDataName = value; OnPropertyChanged("CurrentStepDataName"); } 
        }
        
        private string inputDataName;
        [WritableValue]
        [PropertyClassification(0, "List Items DataName", new string[]{"Input Data"})]
        [PropertyHiddenByValue("StaticListItems", true, true)]
        public string InputDataName
        { 
            get 
            {
                // When unset, the result is "List Items " plus DataName; for example, DataName
                // "Order" gives "List Items Order".
                if (string.IsNullOrEmpty(inputDataName))
                    return "List Items " + this.DataName;
                else
                    return inputDataName;
            }
            set { inputDataName = value; OnPropertyChanged("InputDataName"); } 
        }

        private bool staticListItems;
        [PropertyClassification(2, "Static List Items", new string[]{"Input Data"})]
        [WritableValue]
        public bool StaticListItems 
        { 
            get 
            { 
                return this.staticListItems; 
            }
            set 
            { 
                // Turning static mode off discards any entered items, so they cannot reappear if
                // static mode is switched on again. Items raises its own change event before
                // StaticListItems does.
                if(!value)
                {
                    this.Items = null;
                }
                this.staticListItems = value; 
                OnPropertyChanged("StaticListItems"); 
            } 
        }

        private string[] items;
        [WritableValue]
        [PropertyClassification(3, "List Items", new string[]{"Input Data"})]
        [PropertyHiddenByValue("StaticListItems", true, false)]
        public string[] Items 
        { 
            // Callers never see null: an unset list reads as an empty array.
            get { return this.items??new string[0]; }
            set { this.items = value; OnPropertyChanged("Items"); }
        }

        #region Styling Options

        private string cssClass;
        [WritableValue]
        [PropertyClassification(-5, "Css Class", new string[] { "View" })]
        [SelectStringEditor("CssClassList")]
        public string CssClass
        {
            get
            {
                return this.cssClass;
            }
            set
            {
                cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }

        #endregion


        public override void Initialize()
        {
            base.Initialize();

            // In the designer the control shows placeholder text instead of live steps.
            if(this.EnvironmentState == SilverEnvironmentState.Design)
            {
                this.TypedContent.Content = new TextBlock(){Text = "[Silver Form Steps]"};
            }
        }

        #region ISilverFormDataConsuming
        public DataDescription[] InputData
        {
            get
            {
                List<DataDescription> data = new List<DataDescription>();
                // The current step is declared as a single string input.
                if (!string.IsNullOrEmpty(this.CurrentStepDataName))
                    data.Add(new DataDescription(new DecisionsNativeType(typeof(string)), this.CurrentStepDataName));
                // The list input is declared only in dynamic mode; in static mode the form is not
                // asked for it.
                if(!this.StaticListItems && !string.IsNullOrEmpty(this.InputDataName))
                    data.Add(new DataDescription(new DecisionsNativeType(typeof(string)), this.InputDataName, true));
                
                // When nothing is declared, the result is null rather than an empty array.
                if (data.Count > 0)
                    return data.ToArray();
                return null;
            }
        }

        public void ConsumeData(IDictionary<string, object> data)
        {
            if (!string.IsNullOrEmpty(this.CurrentStepDataName) && data.ContainsKey(this.CurrentStepDataName))
            {
                // Because of the "as" cast, a value that is not a string sets the current step to
                // null instead of throwing.
                var value = data[this.CurrentStepDataName] as string;
                this.TypedContent.CurrentStep = value;
            }
            // This is skipped in static mode, so form data never overrides the static list.
            if (!string.IsNullOrEmpty(this.InputDataName) && data.ContainsKey(this.InputDataName) && !StaticListItems)
            {
                // The value must be a string array or null; a null value is rejected with the
                // input name in the message.
                string[] returns = (string[])data[this.InputDataName];
                if (returns == null)
                    throw new Exception(string.Format("object passed in on {0} input is null", InputDataName));

                this.TypedContent.ItemsSource = returns;
            }
            // Static mode feeds the stored items field to the control directly.
            if (this.Items != null && this.StaticListItems)
            {
                this.TypedContent.ItemsSource = items;
            }
        }

        #endregion ISilverFormDataConsuming

        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            issues.AddRange(base.GetValidationIssues() ?? new ValidationIssue[] {});
            // Any base issue on InputDataName is dropped, so only the mode-aware rule below
            // governs that property.
            issues.Remove(issues.Where(r => r.ReferenceProperty == "InputDataName").FirstOrDefault());

            // An empty data name is fatal only in dynamic mode, because static mode does not read
            // that input.
            if (string.IsNullOrEmpty(this.InputDataName) && !this.StaticListItems)
            {
                issues.Add(new ValidationIssue(this.InputDataName, "List Items DataName cannot be empty", null, BreakLevel.Fatal, "InputDataName"));
            }

            // Static mode with no entered items is fatal, since the control would have nothing to
            // show.
            if ((this.Items==null || this.Items.Length == 0) && this.StaticListItems)
            {
                issues.Add(new ValidationIssue(this, "Items cannot be empty", null, BreakLevel.Fatal, "Items"));
            }

            if (string.IsNullOrEmpty(this.CurrentStepDataName))
            {
                // The missing current-step name is reported at the Unset level, not as fatal.
                issues.Add(new ValidationIssue(this.CurrentStepDataName, "Current Item is not set", null, BreakLevel.Unset, "CurrentStepDataName"));
            }

            return issues.ToArray();
        }
    }
}
