/*
 * Exposes a WPF Slider as a numeric form data component with designer-set Min, Max and Value
 * (DefaultValue) plus CSS class names for the slider and its handle. Each numeric setter raises
 * change notifications for all three numbers, and OnPropertyChanged copies each notified property
 * onto the Slider, so changing any one re-applies Minimum, Maximum and Value to the control.
 * GetValue and SetValue read and write the Slider's Value directly. GetValidationIssues blocks
 * saving while Min is not below Max or the value lies outside the range.
 */
using NorbeTix.UI.Core;
using DecisionsFramework;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Welnotec.Components
{
    [SilverComponent("Slider")]
    public sealed class SilverSlider : DataContentBase<Slider, double>
    {
        /// <summary>
        /// Starting range is 0 to 99; GetValidationIssues requires min to stay strictly below max.
        /// </summary>
        private double min = 0;
        private double max = 99;

        private string sliderCssClass;
        private string sliderHandleCssClass;

        /// <summary>
        /// Default designer size of 125 by 20.
        /// </summary>
        public SilverSlider() : base(new Size(125, 20))
        {

        }

        /// <summary>
        /// Overridden only to hide the property from the designer.
        /// </summary>
        [PropertyHidden]
        public override bool StaticInput { get; set; }

        [WritableValue]
        [PropertyClassification(5, "Min", new string[] { "Slider Data" })]
        public double Min
        {
            get { return min; }
            // Raising Max and DefaultValue as well makes OnPropertyChanged re-apply Maximum and
            // Value after Minimum, because the Slider adjusts its own Value when its range
            // changes; with Min raised from 0 to 50 and DefaultValue 20, the control shows 50
            // while DefaultValue stays 20 and validation flags it.
            set
            {
                min = value;
                OnPropertyChanged(nameof(Min));
                OnPropertyChanged(nameof(Max));
                OnPropertyChanged(nameof(DefaultValue));
            }
        }

        [WritableValue]
        [PropertyClassification(6, "Max", new string[] { "Slider Data" })]
        public double Max
        {
            get { return max; }
            set
            {
                // Same re-application as Min, in the order Max, Min, DefaultValue.
                max = value;
                OnPropertyChanged(nameof(Max));
                OnPropertyChanged(nameof(Min));
                OnPropertyChanged(nameof(DefaultValue));
            }
        }

        [WritableValue()]
        [PropertyClassification(7, "Value", new string[] { "Slider Data" })]
        public override double DefaultValue
        {
            get { return base.DefaultValue; }
            set
            {
                // Stored in the base class, then pushed to the Slider through the DefaultValue
                // notification.
                base.DefaultValue = value;
                OnPropertyChanged(nameof(DefaultValue));
                OnPropertyChanged(nameof(Min));
                OnPropertyChanged(nameof(Max));
            }
        }

        [WritableValue()]
        [PropertyClassification(-5, "Slider Css Class", new[] { "View", "Css Classes" })]
        [SelectStringEditor(nameof(CssClassList))]
        public string SliderCssClass
        {
            get { return sliderCssClass; }
            set
            {
                sliderCssClass = value;
                OnPropertyChanged("SliderCssClass");
            }
        }

        [WritableValue()]
        [PropertyClassification(-5, "Slider Handle Css Class", new[] { "View", "Css Classes" })]
        [SelectStringEditor(nameof(CssClassList))]
        public string SliderHandleCssClass
        {
            get { return sliderHandleCssClass; }
            set
            {
                sliderHandleCssClass = value;
                OnPropertyChanged("SliderHandleCssClass");
            }
        }

        protected override void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);

            // The string literals match the nameof values the setters raise; renaming a property
            // without updating them stops the Slider from being updated.
            if (e.PropertyName == "Min")
            {
                TypedContent.Minimum = Min;
            }
            else if (e.PropertyName == "Max")
            {
                TypedContent.Maximum = Max;
            }
            else if (e.PropertyName == "DefaultValue")
            {
                TypedContent.Value = DefaultValue;
            }
        }

        /// <summary>
        /// Returns the live control value, which after user dragging can differ from DefaultValue.
        /// </summary>
        protected override double GetValue()
        {
            return TypedContent.Value;
        }

        protected override void SetValue(double value)
        {
            TypedContent.Value = value;
        }

        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            issues.AddRange(base.GetValidationIssues());

            // This condition and the next are equivalent, so an invalid range produces two issues,
            // one attached to each property; Min 10 and Max 10 flags both.
            if (this.Min >= this.Max)
                issues.Add(new ValidationIssue(this.Min, "Min cannot be greater than or equal to Max",
                    breakLevel: BreakLevel.Save, property: nameof(this.Min)));

            if (this.Max <= this.Min)
                issues.Add(new ValidationIssue(this.Max, "Max cannot be less than or equal to Min",
                    breakLevel: BreakLevel.Save, property: nameof(this.Max)));

            // The range is inclusive: with Min 0 and Max 99, a value of 99 passes and 100 or -1
            // fails.
            if (this.DefaultValue > this.Max || this.DefaultValue < this.Min)
                issues.Add(new ValidationIssue(this.DefaultValue, "Value must be in range of Min and Max",
                    breakLevel: BreakLevel.Save, property: nameof(this.DefaultValue)));

            return issues.ToArray();
        }
    }
}
