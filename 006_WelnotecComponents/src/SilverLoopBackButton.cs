/*
 * Defines a designer button component whose click calls the inherited LoopBack. Its caption, font
 * and background are kept as configuration properties and pushed onto the wrapped Button and a
 * single reused TextBlock from the OnPropertyChanged override. Text is stored in ComponentName, so
 * renames reach the caption through the ComponentName branch of that override. ReadComplete and
 * Initialize each reapply the font, and Initialize also the background, so the control matches the
 * stored values after loading.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using NorbeTix.UI.Utilities;
using NorbeTix.UI.Themes;
using ImageTools;
using ImageTools.IO.Png;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties;

namespace Welnotec.Components
{
    public sealed class SilverLoopBackButton : BaseLoopBackButton<Button>, DecisionsFramework.Design.ConfigurationStorage.IReadComplete
    {
     
        public SilverLoopBackButton()
            : base(new Size(120, 25))
        {
            Text = "Post Back";
            buttonFontAttributes = new LabelAttributes();
            isFontAttributesInitialized = true;

            // Registers the wrapped Button with the theme manager under the "Button" key.
            ThemeManager.SetStyleKey(this.TypedContent, "Button");

            this.TypedContent.Click += new RoutedEventHandler(OnButtonClick);
        }

        private void OnButtonClick(object sender, RoutedEventArgs e)
        {
            this.LoopBack();
        }

        #region Configuration properties

        [PropertyClassification(10, "Text", new string[] { "Data" })]
        [WritableValue, DecisionsFramework.Utilities.validation.Rules.EmptyStringRule(DecisionsFramework.BreakLevel.Medium)]
        public string Text
        {
            // Text has no field of its own; the caption is refreshed by the ComponentName branch
            // of OnPropertyChanged, which then re-raises "Text".
            get { return ComponentName; }
            set { ComponentName = value; }
        }

        private bool useFormFont = false;

        private LabelAttributes buttonFontAttributes;

        [PropertyClassification(20, "Button Font Attributes", new string[] { "View" })]
        [WritableValue, PropertyHiddenByValue("UseFormFont", true, true)]
        public LabelAttributes TextFont
        {
            get
            {
                return base.GetLabelAttributes(this.useFormFont, this.buttonFontAttributes);
            }
            set
            {
                // A null assignment is replaced by a fresh LabelAttributes, so
                // buttonFontAttributes stays non-null once this setter has run.
                if (value == null)
                    this.buttonFontAttributes = new LabelAttributes();
                else
                    this.buttonFontAttributes = value;

                this.OnPropertyChanged("TextFont");
            }
        }

        [PropertyClassification(15, "Use Form Font", new string[] { "View" })]
        [WritableValue]
        public bool UseFormFont
        {
            get
            {
                return this.useFormFont;
            }
            set
            {
                // Also names "TextFont" because the TextFont getter's result depends on
                // useFormFont, so a switch changes which attributes are reported.
                this.ChangeProperty<bool>(ref this.useFormFont, value, new string[] { "UseFormFont", "TextFont" });
            }
        }

        private string cssClass;

        [PropertyClassification(-5, "Css Class", new string[] { "View" })]
        [WritableValue]
        [SelectStringEditor("CssClassList", SelectStringEditorType.FormatString, true)]
        public string CssClass
        {
            get
            {
                return this.cssClass;
            }
            set
            {
                this.cssClass = value;
                this.OnPropertyChanged("CssClass");
            }
        }

        bool overrideBackgroundColor = false;

        [PropertyClassification(45, "Override Background Color", new string[] { "View" })]
        [WritableValue]
        public bool OverrideBackgroundColor
        {
            get { return overrideBackgroundColor; }
            // Also names "BackgroundColor" because whether that colour applies depends on this
            // flag; the override recomputes the background for either name.
            set { ChangeProperty<bool>(ref overrideBackgroundColor, value, "OverrideBackgroundColor", "BackgroundColor"); }
        }

        DesignerColor backgroundColor = null;

        [PropertyClassification(50, "Background Color", new string[] { "View" })]
        [WritableValue]
        [PropertyHiddenByValue("OverrideBackgroundColor", true, false)]
        public DesignerColor BackgroundColor
        {
            get { return backgroundColor; }
            set { ChangeProperty<DesignerColor>(ref backgroundColor, value, "BackgroundColor"); }
        }

        /// <summary>
        /// One TextBlock serves as the button content so that underlining, which Button itself
        /// cannot show, can be applied to it.
        /// </summary>
        private TextBlock textBlock = new TextBlock();

        #endregion

        // Must update control when underlying properties change

        // Make sure component name is updated
        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);

            if (e.PropertyName == "ComponentName")
            {
                this.textBlock.Text = this.ComponentName;
                // Re-assigns the same TextBlock instance as content each time the name changes.
                this.TypedContent.Content = this.textBlock;
                OnPropertyChanged("Text");
            }
            else if (e.PropertyName == "TextFont")
            {
                // Font changes are applied only once the flag is set; otherwise the stored
                // attributes wait for ReadComplete or Initialize.
                if (isFontAttributesInitialized)
                    this.UpdateTypedContent();
            }
            else if (e.PropertyName == "BackgroundColor" || e.PropertyName == "OverrideBackgroundColor")
            {
                this.UpdateBackgroundColor();
            }
        }

        void UpdateBackgroundColor()
        {
            // With override on and no colour chosen, Background is set to null, leaving no brush;
            // with override off, ClearValue drops the local value so the styled background shows
            // again.
            if (this.OverrideBackgroundColor)
                this.TypedContent.Background = this.BackgroundColor == null ? null : this.BackgroundColor.ConvertToBrush();
            else
                this.TypedContent.ClearValue(Button.BackgroundProperty);
        }

        private void UpdateTypedContent()
        {
            // Goes through the TextFont getter, which hands useFormFont and the button's own
            // attributes to the base helper, so the form font is used when that flag is set.
            LabelAttributes fontAttributes = this.TextFont;
            if (fontAttributes != null)
            {
                // Each setting goes to both the Button and the TextBlock so the caption and the
                // control agree.
                this.textBlock.FontFamily = this.TypedContent.FontFamily = new FontFamily(fontAttributes.FontFamily);
                this.textBlock.FontSize = this.TypedContent.FontSize = fontAttributes.FontSize;
                this.textBlock.Foreground = this.TypedContent.Foreground = ColorUtilities.GetBrush(fontAttributes.LabelColor);
                this.textBlock.FontWeight = this.TypedContent.FontWeight = fontAttributes.IsBold ? FontWeights.Bold : FontWeights.Normal;
                this.textBlock.FontStyle = this.TypedContent.FontStyle = fontAttributes.IsItalic ? FontStyles.Italic : FontStyles.Normal;
                // Underline is set only on the TextBlock, since Button has no TextDecorations
                // property.
                this.textBlock.TextDecorations = fontAttributes.IsUnderlined ? TextDecorations.Underline : null;	
            }
        }

        // Form is finished reading all the properties
        bool isFontAttributesInitialized = false;
        /// <summary>
        /// Sets the flag before applying fonts so later TextFont changes also update the control.
        /// </summary>
        public void ReadComplete()
        {
            this.isFontAttributesInitialized = true;
            UpdateTypedContent();
        }

        /// <summary>
        /// Reapplies font and background after base initialisation so stored values show even if no
        /// change notification reached the override.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            UpdateTypedContent();
            UpdateBackgroundColor();
        }

    }
}
