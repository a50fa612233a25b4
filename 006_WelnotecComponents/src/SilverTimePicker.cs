/*
 * Shows a form field for a time of day. The value is kept as a TimeSpan in DefaultValue and
 * displayed in a TimePicker that works with full DateTime values. Both SetValue and a DefaultValue
 * change place the time on today's date in the picker, and GetValue reads back only the time part.
 * Font styling comes from LabelAttributes, whose getter takes UseFormFont into account; it is
 * applied at Initialize and whenever LabelAttributes is announced.
 */
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using DecisionsFramework;
using System.Collections.Generic;
using System;
using NorbeTix.UI.Core;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Utilities;
using System.Windows.Media;

namespace Welnotec.Components
{
    [SilverComponent("Time Picker")]
    public class SilverTimePicker : DataContentBase<TimePicker, TimeSpan>
    {
        /// <summary>
        /// Raises change events for both this property and LabelAttributes, because the
        /// LabelAttributes getter depends on this flag; the LabelAttributes event also reapplies
        /// the font.
        /// </summary>
        [WritableValue]
        [PropertyClassification(15, "Use Form Font", "View")]
        public bool UseFormFont
        {
            get
            {
                return this.useFormFont;
            }
            set
            {
                this.ChangeProperty(ref this.useFormFont, value, new string[] { "UseFormFont", "LabelAttributes" });

            }
        }

        /// <summary>
        /// Hidden in the designer while UseFormFont is true. The getter passes the flag and the
        /// stored value to GetLabelAttributes, so the stored value is kept even while the form font
        /// is in use.
        /// </summary>
        [WritableValue]
        [PropertyClassification(20, "Label Attributes", "View")]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        public LabelAttributes LabelAttributes
        {
            get { return this.GetLabelAttributes(this.useFormFont, this.labelAttributes); }
            set
            {
                this.labelAttributes = value;
                this.OnPropertyChanged("LabelAttributes");
            }
        }
        /// <summary>
        /// Designer-facing alias for DefaultValue; whether it is shown depends on StaticInput.
        /// </summary>
        [PropertyClassification(0, "Time", "Time Data")]
        [PropertyHiddenByValue("StaticInput", true)]
        public TimeSpan Time
        {
            get { return DefaultValue; }
            set { DefaultValue = value; }
        }
        /// <summary>
        /// Overridden only to add the saved and hidden attributes; the value itself is kept by the
        /// base class. A DefaultValue change event moves the picker to the new time.
        /// </summary>
        [PropertyHidden]
        [WritableValue]
        public override TimeSpan DefaultValue
        {
            get
            {
                return base.DefaultValue;
            }
            set
            {
                base.DefaultValue = value;
            }
        }

        /// <summary>
        /// Saved class names for parts of the picker; each of these setters stores the value and
        /// announces the change.
        /// </summary>
        [WritableValue]
        [PropertyClassification(-5, "TextBox Css Class", "View", "Css Classes")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropDown, true)]
        public String TextBoxCssClass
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
        [PropertyClassification(-5, "Up Arrow Css Class", "View", "Css Classes")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropDown, true)]
        public String UpArrowCssClass
        {
            get
            {
                return upArrowCssClass;
            }
            set
            {
                upArrowCssClass = value;
                OnPropertyChanged("UpArrowCssClass");
            }
        }

        [WritableValue]
        [PropertyClassification(-5, "Down Arrow Css Class", "View", "Css Classes")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropDown, true)]
        public String DownArrowCssClass
        {
            get
            {
                return downArrowCssClass;
            }
            set
            {
                downArrowCssClass = value;
                OnPropertyChanged("DownArrowCssClass");
            }
        }

        [WritableValue]
        [PropertyClassification(-5, "Clock Css Class", "View", "Css Classes")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropDown, true)]
        public String ClockCssClass
        {
            get
            {
                return clockCssClass;
            }
            set
            {
                clockCssClass = value;
                OnPropertyChanged("ClockCssClass");
            }
        }

        [WritableValue]
        [PropertyClassification(-5, "DropDown List Css Class", "View", "Css Classes")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropDown, true)]
        public String DropDownListCssClass
        {
            get
            {
                return dropDownListCssClass;
            }
            set
            {
                dropDownListCssClass = value;
                OnPropertyChanged("DropDownListCssClass");
            }
        }

        /// <summary>
        /// Off by default, so the label attributes set on this component apply.
        /// </summary>
        private bool useFormFont = false;

        private String textBoxCssClass;
        private String upArrowCssClass;
        private String downArrowCssClass;
        private String clockCssClass;
        private String dropDownListCssClass;
        private LabelAttributes labelAttributes;

        /// <summary>
        /// Default size is 130 by 20. The picker uses long time format, steps its popup list by
        /// five minutes and takes the forms style.
        /// </summary>
        public SilverTimePicker()
            : base(new Size(130, 20))
        {
            TypedContent.Format = new LongTimeFormat();
            TypedContent.PopupMinutesInterval = 5;
            ThemeManager.SetStyleKey(TypedContent, "TimePickerForForms");
        }

        public override void Initialize()
        {
            base.Initialize();
            this.UpdateTypedContent();
        }

        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);
            if (e.PropertyName == "DefaultValue")
            {
                // Example: a Time of 14:30:15 sets the picker to today at 14:30:15. Days and
                // milliseconds in the TimeSpan are dropped.
                TypedContent.Value = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, Time.Hours, Time.Minutes, Time.Seconds);
            }
            else if (e.PropertyName == "LabelAttributes")
            {
                this.UpdateTypedContent();
            }
        }

        protected override TimeSpan GetValue()
        {
            // Returns only the time of day; an empty picker gives midnight, which stands for "no value".
            return this.TypedContent.Value.HasValue ? this.TypedContent.Value.Value.TimeOfDay : TimeSpan.Zero;
        }

        /// <summary>
        /// A zero value counts as empty, so the picker shows the time from DefaultValue instead;
        /// for example, setting 00:00:00 with a default of 09:00 shows 09:00. Any other value shows
        /// on today's date, with days and milliseconds dropped.
        /// </summary>
        protected override void SetValue(TimeSpan value)
        {
            DateTime timeToSet;
            if (value.Equals(new TimeSpan(0, 0, 0)))
                timeToSet = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, DefaultValue.Hours, DefaultValue.Minutes, DefaultValue.Seconds);
            else
                timeToSet = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, value.Hours, value.Minutes, value.Seconds);
            this.TypedContent.Value = timeToSet;
        }

        /// <summary>
        /// Copies font family, size, colour, weight and style from the current label attributes.
        /// When there are none, the picker keeps its current font.
        /// </summary>
        private void UpdateTypedContent()
        {
            LabelAttributes localLabel = this.LabelAttributes;
            if (localLabel != null)
            {
                this.TypedContent.FontFamily = new FontFamily(localLabel.FontFamily);
                this.TypedContent.FontSize = localLabel.FontSize;
                this.TypedContent.Foreground = ColorUtilities.GetBrush(localLabel.LabelColor);
                this.TypedContent.FontWeight = localLabel.IsBold ? FontWeights.Bold : FontWeights.Normal;
                this.TypedContent.FontStyle = localLabel.IsItalic ? FontStyles.Italic : FontStyles.Normal;
            }
        }
    }
}
