/*
 * Integer spinner with two modes set by its bounds. When both bounds are 0, as with the
 * parameterless constructor, it steps through the digits 0 to 9 and wraps. Otherwise it steps
 * within the given range and wraps from one end to the other. Text is parsed and formatted with
 * the current culture, and OnApplyTemplate makes the text box the tab stop instead of the control
 * or its spinner.
 */
namespace Welnotec.Controls.Editors
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Globalization;

    [TemplateVisualState(GroupName = "CommonStates", Name = "Disabled")]
    [TemplateVisualState(GroupName = "CommonStates", Name = "MouseOver")]
    [TemplateVisualState(GroupName = "CommonStates", Name = "Normal")]
    [TemplateVisualState(GroupName = "CommonStates", Name = "Pressed")]
    [TemplateVisualState(GroupName = "FocusStates", Name = "Focused")]
    [TemplateVisualState(GroupName = "FocusStates", Name = "Unfocused")]
    [StyleTypedProperty(Property = "SpinnerStyle", StyleTargetType = typeof(Spinner))]
    [TemplatePart(Name = "SpinnerName", Type = typeof(Spinner))]
    [TemplatePart(Name = "TextName", Type = typeof(TextBox))]
    public class IntUpDown : UpDownBase<int>
    {
        /// <summary>
        /// When minValue and maxValue are both 0, OnIncrement and OnDecrement use digit mode
        /// instead of range mode.
        /// </summary>
        int minValue;
        int maxValue;
        /// <summary>
        /// Always true, since nothing assigns it after initialisation.
        /// </summary>
        bool IsCyclic = true;

        public IntUpDown(int minVal, int maxVal)
            : base()
        {
            // The value starts at the lower bound; IntUpDown(5, 8) shows 5.
            this.Value = minVal;
            this.minValue = minVal;
            this.maxValue = maxVal;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            
            this.IsTabStop = false;
            
            // Each template part is optional; a missing part or one of another type is skipped.
            var spinner = this.GetTemplateChild("Spinner") as Spinner;
            if (spinner != null) 
                spinner.IsTabStop = false;
            
            var text = this.GetTemplateChild("Text") as TextBox;
            if (text != null) 
                text.IsTabStop = true;
        }

        public IntUpDown()
            : base()
        {
            this.Value = 0;
        }

        protected override void OnIncrement()
        {
            //If there is no range, then this becomes a up-down 0-9 with wrapping
            if (this.minValue == 0 && this.maxValue == 0)
            {
                // In digit mode, 9 becomes (9 + 1) % 10 = 0.
                this.Value =  this.IsCyclic ? (this.Value + 1) % 10 : Math.Min(10, this.Value + 1);
            }
            //If there is a range, then this becomes a up-down with range and wrapping
            else
            {
                if (IsCyclic)
                {
                    // With range 5 to 8, 7 becomes 8 and 8 wraps to 5.
                    if (this.Value < this.maxValue)
                        this.Value = this.Value + 1;
                    else
                        this.Value = this.minValue;
                }
            }
        }

        protected override void OnDecrement()
        {
            //If there is no range, then this becomes a up-down 0-9 with wrapping
            if (this.minValue == 0 && this.maxValue == 0)
            {
                // Adding 9 instead of subtracting 1 keeps the remainder non-negative: 0 gives (0 +
                // 9) % 10 = 9, and 4 gives 3.
                this.Value = this.IsCyclic ? (this.Value + 9) % 10 : Math.Max(0, this.Value - 1);
            }
            //If there is a range, then this becomes a up-down with range and wrapping
            else
            {
                if (IsCyclic)
                {
                    // With range 5 to 8, 6 becomes 5 and 5 wraps to 8.
                    if (this.Value > this.minValue)
                        this.Value = this.Value - 1;
                    else
                        this.Value = this.maxValue;
                }
            }
        }

        protected override int ParseValue(string text)
        {
            // Int32.Parse throws FormatException for text that is not an integer and
            // OverflowException for values outside the Int32 range.
            return Int32.Parse(text, System.Globalization.CultureInfo.CurrentCulture);
        }

        protected override string FormatValue()
        {
            return this.Value.ToString(CultureInfo.CurrentCulture);
        }
    }
}
