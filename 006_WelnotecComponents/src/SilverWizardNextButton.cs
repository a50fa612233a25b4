/*
 * A form-designer button that, at runtime, sends the form down a single outcome path named after
 * the component. The component name is both the shown done text and the outcome path name, so a
 * rename refreshes the caption text block and raises notices for DoneText, OutcomePathName and
 * then PossibleOutcomeNames. Font and background settings are pushed onto the WPF Button and its
 * TextBlock by UpdateTypedContent and UpdateBackgroundColor, which run in Initialize and again
 * when OnPropertyChanged sees the matching property change. ReadComplete reapplies the font once
 * stored values are loaded.
 */
using DecisionsFramework.Design.ConfigurationStorage;
using NorbeTix.UI.Core.FormDesignerModel;
using System;
using System.Windows;
using System.Windows.Controls;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Flow.Mapping;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;

using DecisionsFramework.Utilities.validation.Rules;
using System.ComponentModel.DataAnnotations;
using NorbeTix.UI.Forms;
using DecisionsFramework.Utilities;
using DecisionsFramework.Design.Properties;
using NorbeTix.UI.Utilities;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Core;

namespace Welnotec.Components
{
    [Writable]
    [SilverComponent("Wizard Next Button")]
    public sealed class SilverWizardNextButton : ContentBase<Button>, ISilverFormOutcomePathProvider, IReadComplete, ISilverFormCustomDefaultName
    {
        /// <summary>
        /// Button's own font settings; the constructor creates them and the TextFont setter swaps
        /// null for a fresh LabelAttributes, so this field is never null.
        /// </summary>
        private LabelAttributes buttonFontAttributes;
        private bool useFormFont = false;
        private string nextCaption = "Next";
        private string cssClass;
        private bool overrideBackgroundColor = false;
        private DesignerColor backgroundColor = null;
        /// <summary>
        /// OnPropertyChanged applies TextFont changes only while this is true; the constructor and
        /// ReadComplete both set it.
        /// </summary>
        private bool isFontAttributesInitialized;
        /// <summary>
        /// Becomes the button content on the first ComponentName change; font values are copied
        /// onto it so the caption matches, and underline is set only here because Button has no
        /// text decorations.
        /// </summary>
        private TextBlock textBlock = new TextBlock();

        public SilverWizardNextButton()
            : base(new Size(120, 25))
        {
            // Starts as a plain string; the first ComponentName change replaces it with textBlock.
            TypedContent.Content = "Done";
            ThemeManager.SetStyleKey(TypedContent, "Button");
            buttonFontAttributes = new LabelAttributes();
            isFontAttributesInitialized = true;
        }

        public override void Initialize()
        {
            base.Initialize();
            UpdateTypedContent();
            UpdateBackgroundColor();
        }

        /// <summary>
        /// Does nothing outside runtime or when no runtime form surface is provided; otherwise
        /// selects the path named by OutcomePathName, which is the component name.
        /// </summary>
        public void DoneButtonClick()
        {
            if (EnvironmentState != SilverEnvironmentState.Runtime)
                return;

            ISilverRuntimeFormSurface formSurface = this.GetProvidedStuff<ISilverRuntimeFormSurface>();
            if (formSurface == null)
                return;

            formSurface.SelectPath(this.OutcomePathName, true);
        }

        private void UpdateTypedContent()
        {
            // A null result leaves the current font untouched.
            LabelAttributes labelAttributes = this.TextFont;
            if (labelAttributes != null)
            {
                TypedContent.FontFamily = new System.Windows.Media.FontFamily(labelAttributes.FontFamily);
                textBlock.FontFamily = TypedContent.FontFamily;

                TypedContent.FontSize = labelAttributes.FontSize;
                textBlock.FontSize = TypedContent.FontSize;
                
                TypedContent.Foreground = labelAttributes.LabelColor.GetBrush();
                textBlock.Foreground = TypedContent.Foreground;

                TypedContent.FontWeight = labelAttributes.IsBold ? FontWeights.Bold : FontWeights.Normal;
                textBlock.FontWeight = TypedContent.FontWeight;

                TypedContent.FontStyle = labelAttributes.IsItalic ? FontStyles.Italic : FontStyles.Normal;
                textBlock.FontStyle = TypedContent.FontStyle;

                // Setting null clears an underline left by an earlier call.
                textBlock.TextDecorations = labelAttributes.IsUnderlined ? TextDecorations.Underline : null;
            }
        }

        //IReadComplete implementation
        public void ReadComplete()
        {
            // Stored property values may have replaced TextFont after construction, so the font is
            // applied again here.
            isFontAttributesInitialized = true;
            UpdateTypedContent();
        }

        public DataDescription[] InputData
        {
            get
            {
                List<DataDescription> configuredData = new List<DataDescription>();
                // The list is built empty, so this always returns null and the button declares no
                // input data.
                return configuredData.Count > 0 ? configuredData.ToArray() : null;
            }
        }

        protected override void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);
            // Renaming to "Finish" sets textBlock.Text to "Finish", makes textBlock the content
            // and notifies DoneText and OutcomePathName; the OutcomePathName notice comes back
            // through this method and raises PossibleOutcomeNames.
            if (e.PropertyName == "ComponentName")
            {
                textBlock.Text = this.ComponentName;
                TypedContent.Content = textBlock;
                OnPropertyChanged("DoneText");
                OnPropertyChanged("OutcomePathName");
            }
            else if (e.PropertyName == "TextFont")
            {
                if (isFontAttributesInitialized)
                    UpdateTypedContent();
            }
            else if (e.PropertyName == "OutcomePathName")
            {
                OnPropertyChanged("PossibleOutcomeNames");
            }
            else if (e.PropertyName == "BackgroundColor" || e.PropertyName == "OverrideBackgroundColor")
            {
                UpdateBackgroundColor();
            }
        }

        /// <summary>
        /// With override on, a null colour leaves the button with no background brush; with
        /// override off, ClearValue drops the local value so the themed style's background applies
        /// again.
        /// </summary>
        private void UpdateBackgroundColor()
        {
            if (OverrideBackgroundColor)
                TypedContent.Background = BackgroundColor == null ? null : BackgroundColor.ConvertToBrush();
            else
                TypedContent.ClearValue(Button.BackgroundProperty);
        }

        #region Designer Properties

        /// <summary>
        /// Writes straight to textBlock, bypassing ComponentName, so the next rename overwrites it.
        /// </summary>
        [PropertyHiddenAttribute]
        public string CurrentCaption
        {
            get { return textBlock.Text; }
            set { textBlock.Text = value; }
        }

        [WritableValue]
        [PropertyClassification(1, "Text", new string[] { "Data" })]
        [EmptyStringRule()]
        public string NextCaption
        {
            get
            {
                return nextCaption;
            }
            set
            {
                ChangeProperty(ref nextCaption, value, "NextCaption");
            }
        }

        /// <summary>
        /// Alias of ComponentName, as is OutcomePathName, so editing one changes the other and the
        /// button caption.
        /// </summary>
        [WritableValue]
        [PropertyClassification(1, "Done Text", new string[] { "Data" })]
        [EmptyStringRule()]
        public string DoneText
        {
            get
            {
                return base.ComponentName;
            }
            set
            {
                base.ComponentName = value;
            }
        }

        [WritableValue]
        [PropertyClassification(20, "Button Font Attributes", new string[] { "View" })]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        public LabelAttributes TextFont
        {
            get
            {
                // Result comes from GetLabelAttributes, given the UseFormFont flag and the stored
                // button attributes.
                return GetLabelAttributes(useFormFont, buttonFontAttributes);
            }
            set
            {
                if(value == null)
                    buttonFontAttributes = new LabelAttributes();
                else
                    buttonFontAttributes = value;
                // Reaches OnPropertyChanged, which reapplies the font when the flag is set.
                this.OnPropertyChanged("TextFont");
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
                // TextFont is passed as a further name because the TextFont getter depends on this
                // flag.
                this.ChangeProperty(ref useFormFont, value, "UseFormFont", "TextFont");
            }
        }
        [WritableValue]
        [OutcomePathNameValidation]
        [PropertyClassification(1, "Outcome Name", new string[] { "Data" })]
        public string OutcomePathName
        {
            get
            {
                return this.ComponentName;
            }
            set
            {
                this.ComponentName = value;
            }
        }

        /// <summary>
        /// Empty array for a null or empty name, else one entry; a name of "Done" gives { "Done" }.
        /// </summary>
        public string[] PossibleOutcomeNames
        {
            get
            {
                if(String.IsNullOrEmpty(OutcomePathName))
                    return new string[] { };
                return new string[] { OutcomePathName };
            }
        }

        [WritableValue]
        [PropertyClassification(-5, "Css Class", new[] { "View" })]
        [SelectStringEditor("CssClassList")]
        public string CssClass
        {
            get { return cssClass; }
            set
            {
                cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }

        [WritableValue]
        [PropertyClassification(45, "Override Background Color", new[] { "View" })]
        public bool OverrideBackgroundColor
        {
            get { return overrideBackgroundColor; }
            set
            {
                // BackgroundColor is passed too since its visibility in the designer depends on
                // this flag.
                ChangeProperty(ref overrideBackgroundColor, value, "OverrideBackgroundColor", "BackgroundColor");
            }
        }

        [WritableValue]
        [PropertyClassification(50, "Background Color", new[] { "View" })]
        [PropertyHiddenByValue("OverrideBackgroundColor", true, false)]
        public DesignerColor BackgroundColor
        {
            get { return backgroundColor; }
            set
            {
                ChangeProperty(ref backgroundColor, value, "BackgroundColor");
            }
        }
        /// <summary>
        /// Matches the "Done" content set in the constructor.
        /// </summary>
        public string GetDefaultName()
        {
            return "Done";
        }
        #endregion
    }
}
