/*
 * Shows a form label whose text is either a fixed string or a value read by name from form data,
 * optionally formatted as a number. Designer property setters raise change notifications,
 * including ones for computed properties, so the designer can show or hide dependent properties.
 * OnPropertyChanged handles the design-time placeholder and resolves the chosen validation source
 * to a component id, then reapplies text wrapping after every change. At runtime ConsumeData looks
 * up DataName in the supplied dictionary and writes the result into TypedContent, while InputData
 * declares that input and GetValidationIssues reports a missing name.
 */
using NorbeTix.UI.Core;
using NorbeTix.UI.Core.FormDesignerModel;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Utilities.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Welnotec.Components
{
    /// <summary>
    /// Registered under the component name "Label"; text display comes from SilverTextBlock, and
    /// form values arrive through ConsumeData.
    /// </summary>
    [SilverComponent("Label")]
    public class SilverLabel : SilverTextBlock, ISilverFormDataConsumer
    {
        /// <summary>
        /// Registered under the name "HeightSize" to match its wrapper property rather than the
        /// field name, with no metadata.
        /// </summary>
        public static readonly DependencyProperty HeightChangeProperty =
            DependencyProperty.Register("HeightSize", typeof(double), typeof(SilverLabel), null);

        public static readonly DependencyProperty WidthChangeProperty =
            DependencyProperty.Register("WidthSize", typeof(double), typeof(SilverLabel), null);

        /// <summary>
        /// Literal label text, returned by Text only while dataNameRequired is false; it is kept
        /// while bound so turning binding off restores it.
        /// </summary>
        private string text;
        private string dataName;
        private bool dataNameRequired;

        // Text behaviour
        private TextBehaviour textBehaviour;

        // Formatting
        private bool formatAsNumber;
        /// <summary>
        /// These nullable fields mean "not set": each getter then falls back to CurrentUICulture's
        /// number format on every read, so the value follows the culture until a user sets it.
        /// </summary>
        private NumberFormatOptions formatOptions;
        private int? decimalDigits;
        private bool? useNumberGroupSeparator;
        private string numberGroupSeparator;

        // Copy label text
        private bool isCopyable;

        // Validation
        private string _sourceValidationControl;
        private LabelAsterisk _labelAsterisk;
        private AsteriskPosition _asteriskPosition;
        private string cssClass;

        /// <summary>
        /// Switches between literal and data-bound mode; ShowFormattingOptions is also notified
        /// because it is computed from this flag and hides the formatting properties.
        /// </summary>
        [WritableValue]
        [PropertyClassification(10, "Text from Data Name", new[] { "Common Properties" })]
        public bool DataNameRequired
        {
            get { return dataNameRequired; }
            set
            {
                dataNameRequired = value;
                OnPropertyChanged("DataNameRequired");
                OnPropertyChanged("ShowFormattingOptions");
            }
        }

        /// <summary>
        /// In bound mode the getter ignores the stored text and shows the data name in brackets,
        /// e.g. DataName "Total" gives "[Total]".
        /// </summary>
        [WritableValue]
        [PropertyClassification(11, "Label Text", new[] { "Common Properties" })]
        [PropertyHiddenByValue("DataNameRequired", true)]
        public override string Text
        {
            get
            {
                if (dataNameRequired)
                    return string.Format("[{0}]", dataName);

                return text;
            }
            set
            {
                text = value;
                OnPropertyChanged("Text");
            }
        }

        /// <summary>
        /// Null is stored and returned as an empty string; Text, DataNameIsSet and
        /// ShowFormattingOptions are notified because all three are derived from this value.
        /// </summary>
        [PropertyClassification(12, "Data Name", new[] { "Common Properties" })]
        [PropertyHiddenByValue("DataNameRequired", true, false)]
        [WritableValue]
        [PropertyEditor("Welnotec.Designers.Forms.Editors.FormDataPickerEditor, welnotec.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "FormDataPickerEditor")]
        public override string DataName
        {
            get { return dataName ?? string.Empty; }
            set
            {
                dataName = value ?? string.Empty;
                OnPropertyChanged("DataName");
                OnPropertyChanged("Text");
                OnPropertyChanged("DataNameIsSet");
                OnPropertyChanged("ShowFormattingOptions");
            }
        }

        /// <summary>
        /// A whitespace-only name counts as not set here.
        /// </summary>
        [PropertyHidden]
        public bool DataNameIsSet
        {
            get
            {
                return !string.IsNullOrWhiteSpace(dataName);
            }
        }

        [WritableValue]
        [PropertyClassification(3, "Text Behaviour", new[] { "Behavior" })]
        public TextBehaviour TextBehaviour
        {
            get { return textBehaviour; }
            set
            {
                textBehaviour = value;
                OnPropertyChanged("TextBehaviour");
            }
        }

        [WritableValue]
        [PropertyClassification(3, "Is Copyable", new[] { "Behavior" })]
        public bool IsCopyable
        {
            get { return isCopyable; }
            set
            {
                isCopyable = value;
                OnPropertyChanged("IsCopyable");
            }
        }

        /// <summary>
        /// True only when the label is bound and has a non-whitespace data name; the formatting
        /// properties below are hidden whenever it is false.
        /// </summary>
        [PropertyHidden]
        public bool ShowFormattingOptions
        {
            get { return DataNameRequired && DataNameIsSet; }
        }

        [WritableValue]
        [PropertyHiddenByValue("ShowFormattingOptions", false, true)]
        [PropertyClassification(50, "Format As Number", new[] { "View" })]
        public bool FormatAsNumber
        {
            get
            {
                return formatAsNumber;
            }
            set
            {
                // The equality check suppresses change notifications when the same value is
                // assigned again.
                if (formatAsNumber != value)
                {
                    formatAsNumber = value;
                    OnPropertyChanged("FormatAsNumber");
                }
            }
        }

        [WritableValue]
        [PropertyClassification(51, "Format", new [] { "View" })] 
        [PropertyHiddenByValue("ShowFormattingOptions", false, true)]
        [PropertyHiddenByValue("FormatAsNumber", true, false)]
        public NumberFormatOptions FormatOptions
        {
            get
            {
                return formatOptions;
            }
            set
            {
                if (formatOptions != value)
                {
                    formatOptions = value;
                    OnPropertyChanged("FormatOptions");
                }
            }
        }

        [WritableValue]
        [PropertyClassification(52, "Decimal Digits", new [] { "View" })] 
        [PropertyHiddenByValue("ShowFormattingOptions", false, true)]
        [PropertyHiddenByValue("FormatAsNumber", true, false)]
        [PropertyHiddenByValue("FormatOptions", NumberFormatOptions.CurrentCultureDefault, true)]
        public int DecimalDigits
        {
            get
            {
                // With no stored value, a culture using two decimal digits makes this return 2.
                if(decimalDigits == null)
                {
                    return CultureInfo.CurrentUICulture.NumberFormat.NumberDecimalDigits;
                }

                return (int)decimalDigits;
            }
            set
            {
                // Comparing the nullable field with the int keeps null different from any number,
                // so assigning the culture's own default still stores it and stops the fallback.
                if(decimalDigits != value)
                {
                    decimalDigits = value;
                    OnPropertyChanged("DecimalDigits");
                }
            }
        }

        [WritableValue]
        [PropertyClassification(53, "Show Number Group Separator", new[] { "View" })] 
        [PropertyHiddenByValue("ShowFormattingOptions", false, true)]
        [PropertyHiddenByValue("FormatAsNumber", true, false)]
        [PropertyHiddenByValue("FormatOptions", NumberFormatOptions.CurrentCultureDefault, true)]
        public bool UseNumberGroupSeparator
        {
            get
            {
                // Defaults to true when the current culture defines a non-empty group separator.
                if(useNumberGroupSeparator == null)
                {
                    return !string.IsNullOrEmpty(
                        CultureInfo.CurrentUICulture.NumberFormat.NumberGroupSeparator);
                }

                return (bool)useNumberGroupSeparator;
            }
            set
            {
                // This setter has no equality check, so it notifies even when the value is
                // unchanged.
                useNumberGroupSeparator = value;
                OnPropertyChanged("UseNumberGroupSeparator");
            }
        }

        [WritableValue]
        [PropertyClassification(54, "Number Group Separator", new[] { "View" })] 
        [PropertyHiddenByValue("ShowFormattingOptions", false, true)]
        [PropertyHiddenByValue("FormatAsNumber", true, false)]
        [PropertyHiddenByValue("UseNumberGroupSeparator", false, true)]
        [PropertyHiddenByValue("FormatOptions", NumberFormatOptions.CurrentCultureDefault, true)]
        public string NumberGroupSeparator
        {
            get
            {
                // Only null falls back to the culture; an explicitly set empty string is returned
                // as is.
                if(numberGroupSeparator == null)
                {
                    return CultureInfo.CurrentUICulture.NumberFormat.NumberGroupSeparator;
                }

                return numberGroupSeparator;
            }
            set
            {
                numberGroupSeparator = value;
                OnPropertyChanged("NumberGroupSeparator");
            }
        }

        #region Validation Source Component


        /// <summary>
        /// Holds a component name picked from ValidationSources; OnPropertyChanged maps it to
        /// ValidationSourceComponentId.
        /// </summary>
        [PropertyClassification(0, "Control", new[] { "Validation Source" })]
        [SelectStringEditor("ValidationSources")]
        public string SourceValidationControl
        {
            get { return _sourceValidationControl; }
            set
            {
                _sourceValidationControl = value;
                OnPropertyChanged("SourceValidationControl");
            }
        }

        /// <summary>
        /// String form of the matched component's id, or null when no component with the selected
        /// name is found.
        /// </summary>
        [WritableValue]
        [PropertyHidden]
        public string ValidationSourceComponentId { get; set; }

        [WritableValue]
        [PropertyClassification(1, "Asterisk for required field", new []{ "Validation Source" })]
        public LabelAsterisk LabelAsterisk
        {
            get { return _labelAsterisk; }
            set
            {
                _labelAsterisk = value;
                OnPropertyChanged("LabelAsterisk");
            }
        }

        /// <summary>
        /// Hidden while LabelAsterisk is DoNotShow.
        /// </summary>
        [WritableValue]
        [PropertyClassification(2, "Asterisk for required field", new []{ "Validation Source" })]
        [PropertyHiddenByValue("LabelAsterisk", LabelAsterisk.DoNotShow)]
        public AsteriskPosition AsteriskPosition
        {
            get { return _asteriskPosition; }
            set
            {
                _asteriskPosition = value;
                OnPropertyChanged("AsteriskPosition");
            }
        }



        #endregion

        [WritableValue]
        [PropertyClassification(-5, "Css Class", new [] { "View" })]
        [SelectStringEditor("CssClassList")]
        public string CssClass
        {
            get
            {
                return cssClass; 
            }
            set
            {
                cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }

        /// <summary>
        /// Starts in literal mode with the text "Label" and stretched content.
        /// </summary>
        public SilverLabel()
        {
            Text = "Label";
            HorizontalContentAlignment = System.Windows.HorizontalAlignment.Stretch;
            VerticalContentAlignment = System.Windows.VerticalAlignment.Stretch;
        }

        /// <summary>
        /// Base initialization runs first so IsInitialized and TypedContent are ready. The
        /// "[Label]" placeholder only changes the displayed text, not Text; in bound mode Text
        /// always has brackets, so the placeholder appears only for blank literal text.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            if (IsInitialized && EnvironmentState == SilverEnvironmentState.Design && string.IsNullOrWhiteSpace(Text))
            {
                // Set [Label] as text when nothing in design time
                TypedContent.Text = "[Label]";
            }
        }

        /// <summary>
        /// Every assignment reapplies wrapping after storing the value.
        /// </summary>
        [PropertyHidden]
        public double HeightSize
        {
            get { return (double)GetValue(HeightChangeProperty); }
            set
            {
                SetValue(HeightChangeProperty, value);
                UpdateTextBehaviour();
            }
        }

        [PropertyHidden]
        public override int TabOrder
        {
            get;
            set;
        }

        /// <summary>
        /// The setter reads base.RequestedHeight back instead of using value, so any change the
        /// base setter makes is what gets mirrored into HeightSize.
        /// </summary>
        [PropertyClassification(1, "Height", new[] { "Size and Tabs" })]
        [WritableValue]
        public override double RequestedHeight
        {
            get
            {
                return base.RequestedHeight;
            }
            set
            {
                base.RequestedHeight = value;
                HeightSize = base.RequestedHeight;
            }
        }

        [PropertyHidden]
        public double WidthSize
        {
            get { return (double)GetValue(WidthChangeProperty); }
            set
            {
                SetValue(WidthChangeProperty, value);
                UpdateTextBehaviour();
            }
        }

        /// <summary>
        /// Same mirroring as RequestedHeight, into WidthSize.
        /// </summary>
        [PropertyClassification(0, "Width", new[] { "Size and Tabs" })]
        [WritableValue]
        public override double RequestedWidth
        {
            get
            {
                return base.RequestedWidth;
            }
            set
            {
                base.RequestedWidth = value;
                WidthSize = base.RequestedWidth;
            }
        }

        /// <summary>
        /// The base handler runs first; after the per-property branches, wrapping is refreshed for
        /// every property change, so TextBehaviour stays applied whichever property changed.
        /// </summary>
        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);

            if (e.PropertyName == "Text")
            {
                if (IsInitialized && EnvironmentState == SilverEnvironmentState.Design)
                {
                    if (string.IsNullOrWhiteSpace(Text))
                    {
                        // Set [Label] as text when no text in design time
                        TypedContent.Text = "[Label]";
                    }
                }
            }
            else if (e.PropertyName == "SourceValidationControl")
            {
                // If several components share the selected name, the first one found wins.
                var item = GetValidationControls().FirstOrDefault(d => d.ComponentName == SourceValidationControl);
                if (item != null)
                    ValidationSourceComponentId = item.ComponentId.ToString();
                else
                    ValidationSourceComponentId = null;
            }

            UpdateTextBehaviour();
        }

        /// <summary>
        /// Wrap maps to TextWrapping.Wrap; every other TextBehaviour value gives NoWrap.
        /// </summary>
        private void UpdateTextBehaviour()
        {
            if (this.TextBehaviour == TextBehaviour.Wrap)
            {
                TypedContent.TextWrapping = TextWrapping.Wrap;
            }
            else
            {
                TypedContent.TextWrapping = TextWrapping.NoWrap;
            }
        }

        #region ISilverFormDataConsumer Members

        /// <summary>
        /// Does nothing in literal mode, leaving the fixed text shown. In bound mode a missing key
        /// clears the text, and a null value becomes an empty string.
        /// </summary>
        public void ConsumeData(IDictionary<string, object> data)
        {
            if (dataNameRequired)
            {
                if(data.ContainsKey(DataName))
                {
                    var itemData = data[DataName];
                    var text = (itemData ?? string.Empty).ToString();
                    if(FormatAsNumber)
                    {
                        decimal result;
                        // When parsing fails, the raw string is shown unformatted.
                        if(decimal.TryParse((itemData ?? string.Empty).ToString(), out result))
                        {
                            // A clone is changed so that the shared CurrentUICulture number format
                            // stays untouched.
                            var culture = (CultureInfo)CultureInfo.CurrentUICulture.Clone();

                            // Any other option leaves the clone as the culture defines it, so "N"
                            // uses the culture's own digits and separator.
                            if(FormatOptions == NumberFormatOptions.CustomFormat)
                            {
                                culture.NumberFormat.NumberDecimalDigits = DecimalDigits;
                                // Turning the separator off sets it to empty; with 2 digits,
                                // 1234.5 becomes "1234.50", and with "'" it becomes "1'234.50".
                                culture.NumberFormat.NumberGroupSeparator = UseNumberGroupSeparator
                                    ? NumberGroupSeparator
                                    : string.Empty;
                            }
                            // The "N" specifier takes its digit count and grouping from the
                            // culture passed here.
                            text = string.Format(culture, "{0:N}", result);
                        }
                    }
                    TypedContent.Text = text;
                }
                else
                {
                    TypedContent.Text = string.Empty;
                }
            }
        }

        /// <summary>
        /// Declares one string input named after dataName when bound and named; otherwise returns
        /// null, so no input is declared.
        /// </summary>
        public DataDescription[] InputData
        {
            get 
            {
                if (DataNameRequired && !string.IsNullOrEmpty(DataName))
                    return new DataDescription[] { new DataDescription((DecisionsNativeType)typeof(string), dataName, false, false, true) };

                return null;
            }
        }

        /// <summary>
        /// A null result from the base is treated as no issues. A bound label with an empty
        /// DataName gets a Fatal issue attached to the DataName property.
        /// </summary>
        public override DecisionsFramework.ValidationIssue[] GetValidationIssues()
        {
            var resList = new List<DecisionsFramework.ValidationIssue>(base.GetValidationIssues() ?? new DecisionsFramework.ValidationIssue[0]);

            if (DataNameRequired && string.IsNullOrEmpty(DataName))
                resList.Add(new DecisionsFramework.ValidationIssue(this, "DataName is required", null, DecisionsFramework.BreakLevel.Fatal, "DataName"));

            return resList.ToArray();
        }

        #endregion

        #region Parent Form Componnent

        /// <summary>
        /// Supplies the choices for the SourceValidationControl editor from the same list
        /// OnPropertyChanged searches.
        /// </summary>
        [PropertyHidden]
        public string[] ValidationSources
        {
            get
            {
                return GetValidationControls().Select(r => r.ComponentName).ToArray();
            }
        }

        /// <summary>
        /// Returns an empty set when there is no surface or root container, or when this label has
        /// no Container. Otherwise it returns every form data producer on the surface that is also
        /// a form component with a non-blank name. The filter is lazy and re-runs on each
        /// enumeration.
        /// </summary>
        private IEnumerable<ISilverFormComponent> GetValidationControls()
        {
            if (this.Surface != null && this.Surface.RootContainer != null)
            {
                var flatControls = this.Surface.FilterChildren<ISilverFormDataProducer>().OfType<ISilverFormComponent>();
                return (Container != null
                            ? flatControls.Where(s => !string.IsNullOrWhiteSpace(s.ComponentName))
                            : new ISilverFormComponent[0]);
            }

            return new ISilverFormComponent[0];
        }
        #endregion
    }
}
