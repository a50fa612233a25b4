/*
 * Wraps a CompactDateTimePicker as a form data component whose value is a DateTime. Designer
 * settings are kept in backing fields, and each setter raises a change notification. The
 * OnPropertyChanged override reacts to some of those names: it pushes alignment onto this control,
 * or font attributes and the default date onto the inner picker. Values enter through SetValue and
 * leave through GetValue, and DateTime.MinValue marks "no date" in both directions. Edits made in
 * the picker raise DateTimeChanged, which runs CheckNewValue. Runtime validation reports a missing
 * date only when RequiredOnOutputs is not empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media;
using DecisionsFramework;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.Utilities;
using NorbeTix.UI.Core;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Utilities;
using Welnotec.Editors.Controls;

namespace Welnotec.Components
{
    [SilverComponent("DateTimePicker")]
    public class SilverDateTimePicker: DataContentBase<CompactDateTimePicker, DateTime>
    {
        /// <summary>
        /// Raw stored value, which may be NotDefined; readers go through the LabelAlignment getter,
        /// which reports Center for it.
        /// </summary>
        private LabelAlignment alignment;
        /// <summary>
        /// Raw stored value, which may be Auto; the LabelVerticalAlignment getter reports Middle in
        /// its place.
        /// </summary>
        private LabelVerticalAlignment labelVerticalAlignment;
        private string layerCssClass;
        private string textBoxCssClass;
        private string buttonCssClass;
        private string calendarCssClass;
        private string timePickerCssClass;
        private string doneButtonCssClass;
        /// <summary>
        /// Passed together with labelAttributes to GetLabelAttributes, so what LabelAttributes
        /// returns depends on both.
        /// </summary>
        private bool useFormFont = false;
        private LabelAttributes labelAttributes;

        [WritableValue]
        [DateTimeEditor]
        [PropertyClassification(1, "DateTime", new []{ "Data" })]
        [PropertyHiddenByValue("StaticInput", true, false)]
        public override DateTime DefaultValue
        {
            get {
                // With StaticInput, a stored default other than MinValue wins; otherwise the
                // current time is returned. The result is computed on every read, so a non-static
                // default is never fixed.
                if (StaticInput)
                {
                    return base.DefaultValue != DateTime.MinValue ? base.DefaultValue :  DateUtilities.Now();
                }
                else
                {
                    return DateUtilities.Now();
                }
            }
            set
            {
                // MinValue is replaced by the time of the set, so this setter never stores
                // MinValue in the base.
                base.DefaultValue = value != DateTime.MinValue ? value : DateUtilities.Now();
            }
        }

        [WritableValue]
        [PropertyClassification(0, "Alignment", new string[]{ "View" })]
        public LabelAlignment LabelAlignment
        {
            get
            {
                // NotDefined reads as Center, which matches the default branch of the alignment
                // switch in OnPropertyChanged.
                return alignment == LabelAlignment.NotDefined ? LabelAlignment.Center : alignment;
            }
            set
            {
                alignment = value;
                OnPropertyChanged("LabelAlignment");
            }
        }

        [WritableValue]
        [PropertyClassification(1, " Vertical Alignment", new[] { "View" })]
        public LabelVerticalAlignment LabelVerticalAlignment
        {
            get
            {
                // Auto reads as Middle, and Middle falls into the switch's default branch, which
                // centres the control.
                return labelVerticalAlignment == LabelVerticalAlignment.Auto ? LabelVerticalAlignment.Middle : labelVerticalAlignment;
            }
            set
            {
                labelVerticalAlignment = value;
                OnPropertyChanged("LabelVerticalAlignment");
            }
        }





        /// <summary>
        /// The six Css class properties only store a class name and notify. Nothing in this class
        /// applies them to the picker.
        /// </summary>
        [WritableValue]
        [PropertyClassification(-5, "Layer Css Class", new[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList")]
        public string LayerCssClass
        {
            get
            {
                return layerCssClass;
            }
            set
            {
                layerCssClass = value;
                OnPropertyChanged("LayerCssClass");
            }
        }

        [WritableValue]
        [PropertyClassification(-5, "TextBox Css Class", new[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList")]
        public string TextBoxCssClass
        {
            get
            {
                return textBoxCssClass;
            }
            set
            {
                textBoxCssClass = value;
                OnPropertyChanged("TextBoxCssClass");
            }
        }

        [WritableValue]
        [PropertyClassification(-5, "Button Css Class", new[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList")]
        public string ButtonCssClass
        {
            get
            {
                return buttonCssClass;
            }
            set
            {
                buttonCssClass = value;
                OnPropertyChanged("ButtonCssClass");
            }
        }

        [WritableValue]
        [PropertyClassification(-5, "Calendar Css Class", new[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList")]
        public string CalendarCssClass
        {
            get
            {
                return calendarCssClass;
            }
            set
            {
                calendarCssClass = value;
                OnPropertyChanged("CalendarCssClass");
            }
        }


        [WritableValue]
        [PropertyClassification(-5, "TimePicker Css Class", new[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList")]
        public string TimePickerCssClass
        {
            get
            {
                return timePickerCssClass;
            }
            set
            {
                timePickerCssClass = value;
                OnPropertyChanged("TimePickerCssClass");
            }
        }

        [WritableValue]
        [PropertyClassification(-5, "Done Button Css Class", new[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList")]
        public string DoneButtonCssClass
        {
            get
            {
                return doneButtonCssClass;
            }
            set
            {
                doneButtonCssClass = value;
                OnPropertyChanged("DoneButtonCssClass");
            }
        }


        [WritableValue]
        [PropertyClassification(15, "Use Form Font", new string[] { "View" })]
        public bool UseFormFont
        {
            get
            {
                return useFormFont;
            }
            set
            {
                // LabelAttributes is listed with UseFormFont because that getter depends on this
                // flag. A LabelAttributes notification makes OnPropertyChanged restyle the picker.
                ChangeProperty(ref useFormFont, value,
                                      new string[] { "UseFormFont", "LabelAttributes" });
            }
        }

        [WritableValue]
        [PropertyClassification(20, "Label Attributes", new string[] { "View" })]
        [PropertyHiddenByValue("UseFormFont", true)]
        public LabelAttributes LabelAttributes
        {
            get
            {
                // The result may be null; UpdateTypedContent then leaves the picker's font as it
                // is.
                return GetLabelAttributes(useFormFont, labelAttributes);
            }
            set
            {
                labelAttributes = value;
                OnPropertyChanged("LabelAttributes");
            }
        }

        public SilverDateTimePicker()
            : base(new Size(260,30))
        {
            // Subscribed once, in the constructor, so every date change in the picker runs
            // CheckNewValue. TypedContent must already exist when the base constructor returns.
            TypedContent.DateTimeChanged += OnDateTimeChanged;

            
        }

        private void OnDateTimeChanged(object sender, EventArgs e)
        {
            CheckNewValue();
        }

        public override void Initialize()
        {
            base.Initialize();
            // Applies the current font settings once at start-up; after that, only a
            // LabelAttributes notification reapplies them.
            UpdateTypedContent();
        }

        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Base handling runs first, and the branches below add picker and layout updates for
            // specific property names.
            base.OnPropertyChanged(sender, e);
            if (e.PropertyName == "DefaultValue")
            {
                // Uses the stored base.DefaultValue, not the overriding getter that may substitute
                // Now, so the picker shows exactly what was set.
                TypedContent.SelectedDateTime = base.DefaultValue;
            }
            else if (e.PropertyName == "LabelAlignment")
            {
                // Maps label alignment onto this control's HorizontalAlignment. Center, NotDefined
                // (read as Center) and any other value end up centred.
                switch (LabelAlignment)
                {
                    case LabelAlignment.Left:
                        this.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                        break;
                    case LabelAlignment.Right:
                        this.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                        break;
                    default:
                        this.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                        break;
                }
            }
            else if (e.PropertyName == "LabelVerticalAlignment")
            {
                // Top and Bottom map directly; Middle, Auto (read as Middle) and anything else
                // centre the control vertically.
                switch (LabelVerticalAlignment)
                {
                    case LabelVerticalAlignment.Top:
                        this.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                        break;
                    case LabelVerticalAlignment.Bottom:
                        this.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
                        break;
                    default:
                        this.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                        break;
                }
            }
            else if (e.PropertyName == "LabelAttributes")
            {
                UpdateTypedContent();
            }
        }


        protected override DateTime GetValue()
        {
            // An empty picker yields MinValue, the same marker that SetValue and runtime
            // validation treat as no date.
            if (
                TypedContent.SelectedDateTime.HasValue)
            {
                return TypedContent.SelectedDateTime.Value;
            }
            return DateTime.MinValue;
        }

        protected override void SetValue(DateTime value)
        {
            // MinValue is not passed to the picker; DefaultValue is used instead. Example:
            // SetValue(MinValue) with StaticInput false shows the current time, and with a stored
            // static default it shows that default.
            TypedContent.SelectedDateTime = value != DateTime.MinValue ? value : DefaultValue;
        }

        private void UpdateTypedContent()
        {
            // Reads the property, not the field, so the UseFormFont choice takes effect. A null
            // result leaves the picker's font, size, colour, weight and style untouched.
            var attr = LabelAttributes;
            if (attr != null)
            {
                TypedContent.FontFamily = new FontFamily(attr.FontFamily);
                TypedContent.FontSize = attr.FontSize;
                TypedContent.Foreground = ColorUtilities.GetBrush(attr.LabelColor);
                TypedContent.FontWeight = attr.IsBold ? FontWeights.Bold : FontWeights.Normal;
                TypedContent.FontStyle = attr.IsItalic ? FontStyles.Italic : FontStyles.Normal;
            }
        }

        public override ValidationIssue[] GetRuntimeValidationIssues()
        {
            // A null result from the base counts as no issues before it is copied into the list.
            List<ValidationIssue> issues = new List<ValidationIssue>(base.GetRuntimeValidationIssues() ?? new ValidationIssue[0]);

            // Both null and MinValue count as no date. The issue is added only when
            // RequiredOnOutputs is not empty, so an unset picker with no required outputs passes.
            if (TypedContent.SelectedDateTime == null || TypedContent.SelectedDateTime == DateTime.MinValue)
            {
                if (!ArrayUtilities.IsEmpty(RequiredOnOutputs))
                {
                    issues.Add(new ValidationIssue(this, GetRuntimeErrorMessage()));
                }
            }

            return issues.ToArray();
        }
    }
}
