/*
 * Provides a form component that edits a nullable date through a CustomDatePicker. The control's
 * Text holds the date formatted with a pattern from DecisionsDatePicker.GetDateFormat. Picking a
 * date rewrites Text in that pattern, and SetValue and DefaultValue changes also write to Text.
 * GetValue parses Text back through TryParseText, which runtime validation also uses, so the two
 * always agree on what counts as a valid date. The alignment properties map the label enums onto
 * the component's own alignment, treating Default as centre and middle. LabelAttributes, resolved
 * against UseFormFont, styles the control when it changes and on Initialize.
 */
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties;
using NorbeTix.UI.Core;
using System;
using System.Windows.Controls;
using System.Windows.Media;
using Welnotec.Editors.Controls;
using NorbeTix.UI.Utilities;
using NorbeTix.UI;
using DecisionsFramework.Design.Properties.Attributes;

namespace Welnotec.Components
{
    /// <summary>
    /// Represents a DatePicker that allows the entry of a date.
    /// </summary>
    [SilverComponent("DatePicker")]
    public sealed class SilverDatePicker : DataContentBase<CustomDatePicker, DateTime?>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SilverDatePicker()
            : base(new System.Windows.Size(120, 25))
        {
            if (portalSettingsService == null)
                this.portalSettingsService = NorbeTix.UI.LocalServices.LocalServicesHelper.PortalSettingsService;

            // The format is read before the selection handler is attached, so the handler never
            // formats with a null pattern.
            SetDateTimeFormat();
            TypedContent.SelectedDateChanged += new EventHandler<SelectionChangedEventArgs>(TypedContent_SelectedDateChanged);
            // The "DatePickerForForms" style key is applied through the ThemeManager to the
            // control.
            NorbeTix.UI.Themes.ThemeManager.SetStyleKey(TypedContent, "DatePickerForForms");
        }


        private void TypedContent_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the selection empties the text, and GetValue then returns null.
            TypedContent.Text = TypedContent.SelectedDate.HasValue ? TypedContent.SelectedDate.Value.ToString(dateTimeFormat) : "";
        }

        public override void  Initialize()
        {
 	        base.Initialize();
            // The font is applied once the base initialisation is done, so a stored
            // LabelAttributes takes effect when the component is set up.
            UpdateTypedContent();
        }

        #region Private Variables

        private NorbeTix.UI.LocalServices.IPortalSettingsService portalSettingsService;

        private string dateTimeFormat;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the date selected in the DatePicker.
        /// </summary>
        [WritableValue]
        [PropertyClassification(1, "Date", new string[] { "Data" })]
        [PropertyHiddenByValue("StaticInput", true, false)]
        [DateEditor]
        public override DateTime? DefaultValue
        {
            get
            {
                // The default is kept in this class's own defaultDate field instead of the base
                // storage, so it is raised as "DefaultValue" and handled in OnPropertyChanged.
                return defaultDate;
            }
            set
            {
                defaultDate = value;
                OnPropertyChanged("DefaultValue");
            }
        }

        /// <summary>
        /// Gets or sets the alignment of the label.
        /// </summary>
        [WritableValue]
        [PropertyClassification(0, "Alignment", new string[] { "View" })]
        public LabelAlignment LabelAlignment
        {
            get
            {
                // A stored Default reads as Center, which also lands in the default branch of the
                // switch in OnPropertyChanged.
                if (alignment == LabelAlignment.Default)
                { return LabelAlignment.Center; }
                else
                    return alignment;
            }
            set
            {
                alignment = value;
                OnPropertyChanged("LabelAlignment");
            }
        }

        /// <summary>
        /// Gets or sets the vertical alignment of the label.
        /// </summary>
        [WritableValue]
        [PropertyClassification(1, " Vertical Alignment", new string[] { "View" })]
        public LabelVerticalAlignment LabelVerticalAlignment
        {
            get
            {
                // A stored Default reads as Middle, which the vertical switch maps to Center.
                if (labelVerticalAlignment == LabelVerticalAlignment.Default)
                { return LabelVerticalAlignment.Middle; }
                else
                    return labelVerticalAlignment;
            }
            set
            {
                labelVerticalAlignment = value;
                OnPropertyChanged("LabelVerticalAlignment");
            }
        }

        private LabelAlignment alignment;

        private DateTime? defaultDate;

        private LabelVerticalAlignment labelVerticalAlignment;

        private string textBoxCssClass;
        private string buttonCssClass;
        private string calendarCssClass;
        /// <summary>
        /// Gets or sets the cssClass of the Date.
        /// </summary>
        [WritableValue]
        [PropertyClassification(-5, "TextBox Css Class", new string[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropDownList, true)]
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
        [PropertyClassification(-5, "Button Css Class", new string[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropDownList, true)]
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
        [PropertyClassification(-5, "Calendar Css Class", new string[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropDownList, true)]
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
       
        private bool useFormFont = false;

        /// <summary>
        /// Gets or sets whether to use the font attributes from the FormDesigner.
        /// </summary>
        [WritableValue]
        [PropertyClassification(15, "Use Form Font", "View")]
        public bool UseFormFont
        {
            get
            {
                return useFormFont;
            }
            set
            {
                // ChangeProperty is also given "LabelAttributes", whose change handler calls
                // UpdateTypedContent.
                ChangeProperty<bool>(ref useFormFont, value, "UseFormFont", "LabelAttributes");
            }
        }

        private LabelAttributes labelAttributes;

        /// <summary>
        /// Gets or sets the attributes of the TextBlock control which displays the label.
        /// <remarks>For this property to take affect, the UseFormFont property should be set to false.</remarks>
        /// </summary>
        [WritableValue]
        [PropertyClassification(20, "Label Attributes", "View")]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        public LabelAttributes LabelAttributes
        {
            get
            {
                return GetLabelAttributes(useFormFont, labelAttributes);
            }
            set
            {
                // Unlike the font properties of the other components, null is stored as is.
                // UpdateTypedContent skips styling when the getter yields null.
                labelAttributes = value;
                OnPropertyChanged("LabelAttributes");
            }
        }

       
        #endregion

        #region Protected Methods

        /// <summary>
        /// Calls OnpropertyChanged property in ContextBase.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">e</param>
        protected override void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);
            if (e.PropertyName == "DefaultValue")
            {
                // Changing the default overwrites whatever text is shown, and a null default
                // clears it.
                TypedContent.Text = DefaultValue.HasValue ? DefaultValue.Value.ToString(dateTimeFormat) : "";
            }
            else if (e.PropertyName == "LabelAlignment")
            {
                // Only Left and Right map to their own alignment. Every other value, including
                // Center, becomes centred.
                switch (LabelAlignment)
                {
                    case LabelAlignment.Left: HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                        break;
                    case LabelAlignment.Right: HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                        break;
                    default: HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                        break;
                }
            }
            else if (e.PropertyName == "LabelVerticalAlignment")
            {
              // Only Top and Bottom map to their own alignment. Middle and any other value become
              // centred.
              switch (LabelVerticalAlignment)
                {
                    case LabelVerticalAlignment.Top: base.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                        break;
                    case LabelVerticalAlignment.Bottom: base.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
                        break;
                    default: base.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                        break;
                }   
            }
            else if (e.PropertyName == "LabelAttributes") 
            {
                UpdateTypedContent();
            }
          
          
        }

        /// <summary>
        /// The text is parsed under the current culture, or else with dateTimeFormat. Text that
        /// will not parse gives null here, and runtime validation reports it.
        /// </summary>
        protected override DateTime? GetValue()
        {
            DateTime parsed;
            // Empty text returns null without any parsing attempt.
            if (string.IsNullOrEmpty(TypedContent.Text) || !TryParseText(out parsed))
                return null;
            else
                return parsed;
        }

        /// <summary>
        /// A null value shows the default date if there is one; with no default the text is
        /// cleared.
        /// </summary>
        protected override void SetValue(DateTime? value)
        {
            // The order is the given value, then the default, then empty text. So SetValue(null)
            // with a default set shows the default rather than clearing the field.
            if (value.HasValue)
                TypedContent.Text = value.Value.ToString(dateTimeFormat);
            else if (DefaultValue.HasValue)
                TypedContent.Text = DefaultValue.Value.ToString(dateTimeFormat);
            else
                TypedContent.Text = "";
        }

        

        #endregion

        #region Private Methods

        private void SetDateTimeFormat()
        {
            dateTimeFormat = DecisionsDatePicker.GetDateFormat();
        }

        private bool TryParseText(out DateTime parsed)
        {
            // A culture-based general parse is tried first. Only if it fails is the text matched
            // exactly against dateTimeFormat, and that step is skipped when the format is null.
            // This lets text in the configured pattern parse even when the general parse rejects
            // it.
            return DateTime.TryParse(TypedContent.Text, out parsed)
                || (dateTimeFormat != null && DateTime.TryParseExact(TypedContent.Text, dateTimeFormat, System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out parsed));
        }

        private void UpdateTypedContent()
        {
            LabelAttributes currentFont = this.LabelAttributes;
            if (currentFont != null)
            {
                TypedContent.FontFamily = new FontFamily(currentFont.FontFamily);
                TypedContent.FontSize = currentFont.FontSize;
                TypedContent.Foreground = ColorUtilities.GetBrush(currentFont.LabelColor);
                TypedContent.FontWeight = currentFont.IsBold ? System.Windows.FontWeights.Bold : System.Windows.FontWeights.Normal;
                TypedContent.FontStyle = currentFont.IsItalic ? System.Windows.FontStyles.Italic : System.Windows.FontStyles.Normal;
            }
        }
        #endregion

        public override DecisionsFramework.ValidationIssue[] GetRuntimeValidationIssues()
        {
            // A null result from the base is treated as an empty array, so the list can always be
            // built.
            System.Collections.Generic.List<DecisionsFramework.ValidationIssue> issueList = new System.Collections.Generic.List<DecisionsFramework.ValidationIssue>(base.GetRuntimeValidationIssues() ?? new DecisionsFramework.ValidationIssue[0]);
            // Empty text is an issue only when RequiredOnOutputs is non-empty; otherwise an empty
            // date is allowed.
            if (string.IsNullOrEmpty(TypedContent.Text) && !DecisionsFramework.Utilities.ArrayUtilities.IsEmpty(this.RequiredOnOutputs))
            {
                issueList.Add(new DecisionsFramework.ValidationIssue(this, GetRuntimeErrorMessage()));
            }
            DateTime parsed;
            // The same parse as GetValue is used, so any non-empty text that GetValue would turn
            // into null is reported here. The two checks cannot both fire, since one needs empty
            // text and the other non-empty text.
            if (!string.IsNullOrEmpty(TypedContent.Text) && !TryParseText(out parsed))
            {
                issueList.Add(new DecisionsFramework.ValidationIssue(this, GetRuntimeErrorMessage()));
            }
            return issueList.ToArray();
        }
    }
}
