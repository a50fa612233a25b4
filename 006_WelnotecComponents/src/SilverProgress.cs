/*
 * Shows a WPF ProgressBar on a form, with its position taken from a double input named by
 * DataName. Min and Max are stored through ChangeProperty and copied onto the bar's Minimum and
 * Maximum when their change events reach the handler. InputData advertises the input only while
 * DataName is set, and ConsumeData then picks that entry out of the incoming dictionary.
 * Design-time validation requires Min to be strictly below Max.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Core;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Utilities.validation.Rules;
using DecisionsFramework.Design.Flow.Mapping;
using NorbeTix.UI.Core.FormDesignerModel;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework;
using DecisionsFramework.Design.ConfigurationStorage;
using System.ComponentModel;

namespace Welnotec.Components
{
    [SilverComponent("Progress bar")]
    public sealed class SilverProgress : ContentBase<ProgressBar>, ISilverFormDataConsumer
    {
        private double minimum = 0;
        /// <summary>
        /// The default range runs from 0 to 99.
        /// </summary>
        private double maximum = 99;
        private string dataName;
        private string cssClass;

        [WritableValue]
        [PropertyClassification(1, "Min", new string[]
        {
            "Progress Data"
        })]
        public double Min
        {
            get { return minimum; }
            set { ChangeProperty(ref minimum, value, "Min"); }
        }

        [WritableValue]
        [PropertyClassification(2, "Max", new string[]
        {
            "Progress Data"
        })]
        public double Max
        {
            get { return maximum; }
            set { ChangeProperty(ref maximum, value, "Max"); }
        }

        [EmptyStringRule]
		[PropertyClassification(1, "Data Name", new string[]
		{
			"Progress Data"
		})]
		[WritableValue]
		public override string DataName
		{
			get
			{
				return this.dataName;
			}
			set
			{
				base.ChangeProperty<string>(ref this.dataName, value, new string[]
				{
					"DataName"
				});
			}
		}

        [WritableValue]
        [PropertyClassification(-5, "Css Class", new string[]
        {
            "View"
        })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.Dictionary, true)]
        public string CssClass
        {
            get { return cssClass; }
            set
            {
                cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }

        public SilverProgress()
            : base(new Size(125, 20))
        {
        }

        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);
            // Only Min and Max are pushed onto the ProgressBar; every other name goes to the base
            // handler alone.
            if (e.PropertyName == "Min")
            {
                TypedContent.Minimum = Min;
            }
            else if (e.PropertyName == "Max")
            {
                TypedContent.Maximum = Max;
            }
        }

        public DataDescription[] InputData
        {
            get
            {
                // A blank or whitespace name declares no inputs and returns null rather than an
                // empty array.
                if (!string.IsNullOrWhiteSpace(DataName))
                    return new DataDescription[] { new DataDescription((DecisionsNativeType)typeof(double), dataName, false, false, true) };
                else
                    return null;
            }
        }

        public void ConsumeData(IDictionary<string, object> data)
        {
            // When the name is blank or the key is absent, nothing changes and the bar keeps its
            // last value.
            if (!string.IsNullOrWhiteSpace(DataName) && data.ContainsKey(DataName))
            {
                object newValue = data[DataName];
                // Only a boxed double is used. Anything else, such as a boxed int 5 or null,
                // resets the bar to Min.
                TypedContent.Value = newValue is double ? (double)data[DataName] : Min;
            }
        }

        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> result = new List<ValidationIssue>();
            result.AddRange(base.GetValidationIssues());
            // These two conditions are the same test. An invalid range such as Min 10 and Max 10
            // therefore yields two Fatal issues, one naming each property.
            if (Min >= Max)
                result.Add(new ValidationIssue(Min, "Min cannot be greater than or equal to Max", null, BreakLevel.Fatal, "Min"));
            if (Max <= Min)
                result.Add(new ValidationIssue(Max, "Max cannot be less than or equal to Min", null, BreakLevel.Fatal, "Max"));
            return result.ToArray();
        }
    }
}
