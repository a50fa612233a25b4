/*
 * A form-designer button whose caption is its component name, read and written through the Text
 * property. A rename puts the name into a TextBlock that becomes the button content. Font and
 * background settings are pushed onto the WPF Button and that TextBlock by UpdateTypedContent and
 * UpdateBackgroundColor, which run in Initialize and again when OnPropertyChanged sees TextFont,
 * BackgroundColor or OverrideBackgroundColor change; a TextFont change is applied only while the
 * font-initialized flag is set.
 */
using DecisionsFramework.Design.ConfigurationStorage;
using NorbeTix.UI.Core.FormDesignerModel;
using System.Windows;
using System.Windows.Controls;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using System.ComponentModel;
using DecisionsFramework.Utilities.validation.Rules;
using DecisionsFramework.Design.Properties;
using NorbeTix.UI.Utilities;
using NorbeTix.UI.Themes;
using DecisionsFramework.Utilities;
using NorbeTix.UI.Core;

namespace Welnotec.Components
{
    [Writable]
    [SilverComponent("Wizard Previous Button")]
    public sealed class SilverWizardPreviousButton : ContentBase<Button>, IReadComplete
    {
        /// <summary>
        /// Never null: created in the constructor and the TextFont setter swaps null for a fresh
        /// LabelAttributes.
        /// </summary>
        private LabelAttributes buttonFontAttributes;
        private bool useFormFont = false;
        private string cssClass;
        private bool overrideBackgroundColor = false;
        private DesignerColor backgroundColor = null;
        /// <summary>
        /// Gates applying TextFont changes; set both in the constructor and in ReadComplete.
        /// </summary>
        private bool isFontAttributesInitialized;
        /// <summary>
        /// Font values are copied onto it so the caption matches the button, and underline is set
        /// only here because Button has no text decorations.
        /// </summary>
        private TextBlock textBlock = new TextBlock();

        public SilverWizardPreviousButton()
            : base(new Size(120, 25))
        {
            // Text writes through to ComponentName, so "Previous" is held as the component name.
            this.Text = "Previous";
            ThemeManager.SetStyleKey(TypedContent, "Button");
            buttonFontAttributes = new LabelAttributes();
            isFontAttributesInitialized = true;
        }

        public void ReadComplete()
        {
            // Only sets the flag; the font itself is applied by Initialize or the next TextFont
            // change.
            isFontAttributesInitialized = true;
        }

        public override void Initialize()
        {
            base.Initialize();
            UpdateTypedContent();
            UpdateBackgroundColor();
        }

        protected override void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);
            // A rename puts the new name into textBlock and makes textBlock the button content.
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
            else if (e.PropertyName == "BackgroundColor" || e.PropertyName == "OverrideBackgroundColor")
            {
                UpdateBackgroundColor();
            }
        }
        /// <summary>
        /// With override on, a null colour leaves no background brush; with override off,
        /// ClearValue lets the themed style's background apply again.
        /// </summary>
        private void UpdateBackgroundColor()
        {
            if (OverrideBackgroundColor)
                TypedContent.Background = BackgroundColor == null ? null : BackgroundColor.ConvertToBrush();
            else
                TypedContent.ClearValue(Button.BackgroundProperty);
        }

        private void UpdateTypedContent()
        {
            // Gets the form font or the button's own attributes through TextFont; a null result
            // leaves the current font untouched.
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

        #region Designer Properties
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
                if (value == null)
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

        /// <summary>
        /// Alias of ComponentName; setting it renames the component and so changes the caption.
        /// </summary>
        [WritableValue]
        [PropertyClassification(1, "Text", new string[] { "Data" })]
        [EmptyStringRule()]
        public string Text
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
                // Reaches OnPropertyChanged, which calls UpdateBackgroundColor.
                ChangeProperty(ref backgroundColor, value, "BackgroundColor");
            }
        }
        #endregion
    }
}
