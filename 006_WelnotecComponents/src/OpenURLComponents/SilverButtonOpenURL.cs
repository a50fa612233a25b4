/*
 * Button form control built on BaseOpenURL: clicking it calls OpenUrl at run time and does nothing
 * in design mode. The button text is stored as ComponentName and shown through one shared
 * TextBlock, and font, background color and CSS class are designer properties. Change
 * notifications go through the OnPropertyChanged override, which applies text, font and background
 * changes to the button. Font changes are applied only once isFontAttributesInitialized is set,
 * which happens at the end of the constructor and in ReadComplete.
 */
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Utilities;
using NorbeTix.UI.Themes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DecisionsFramework;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Form;

namespace Welnotec.Components.OpenURLComponents
{
    public class SilverButtonOpenURL : BaseOpenURL<Button>, IReadComplete
    {
        private bool useFormFont = false;
        LabelAttributes buttonFontAttributes;
        private bool overrideBackgroundColor = false;
        private DesignerColor backgroundColor = null;
        private string cssClass;
        /// <summary>
        /// One TextBlock is reused as the button content, so font settings apply to it and to the
        /// button alike.
        /// </summary>
        TextBlock textBlock = new TextBlock();
        /// <summary>
        /// Gates appearance updates from TextFont changes until the font attributes exist.
        /// </summary>
        private bool isFontAttributesInitialized;

        [WritableValue]
        [PropertyClassification(10, "Text", "Common Properties")]
        [DecisionsFramework.Utilities.validation.Rules.EmptyStringRule(BreakLevel.Low)]
        public string Text
        {
            // Text is an alias of ComponentName; OnPropertyChanged re-raises ComponentName changes
            // as "Text".
            get { return ComponentName; }
            set { ComponentName = value; }
        }

        [WritableValue]
        [PropertyClassification(20, "Button Font Attributes", "View")]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        public LabelAttributes TextFont
        {
            // GetLabelAttributes decides, from useFormFont, whether the form's font or the
            // button's own attributes come back.
            get { return base.GetLabelAttributes( this.useFormFont, this.buttonFontAttributes ); }
            set
            {
                // A null assignment is replaced with default attributes, so the field is never
                // left null by this setter.
                if (value == null)
                    buttonFontAttributes = new LabelAttributes();
                else
                    buttonFontAttributes = value;

                OnPropertyChanged("TextFont");
            }
        }

        [WritableValue]
        [PropertyClassification(15, "Use Form Font", "View")]
        public bool UseFormFont
        {
            get { return useFormFont; }
            set { ChangeProperty(ref useFormFont, value, "UseFormFont", "TextFont"); }
        }

        [WritableValue]
        [PropertyClassification(-5, "Css Class", "View")]
        [SelectStringEditor("CssClassList")]
        public string CssClass
        {
            get { return cssClass; }
            set
            {
                // Unlike the other setters, this one raises a change even when the value is
                // unchanged.
                cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }

        [WritableValue]
        [PropertyClassification(45, "Override Background Color", "View")]
        public bool OverrideBackgroundColor
        {
            get { return overrideBackgroundColor; }
            set { ChangeProperty(ref overrideBackgroundColor, value, "OverrideBackgroundColor", "BackgroundColor"); }
        }

        [WritableValue]
        [PropertyClassification(50, "Background Color", "View")]
        [PropertyHiddenByValue("OverrideBackgroundColor", true)]
        public DesignerColor BackgroundColor
        {
            get { return backgroundColor; }
            set { ChangeProperty(ref backgroundColor, value, "BackgroundColor"); }
        }

        public SilverButtonOpenURL() : base(new Size(120, 25))
        {
            Text = "Open URL Button";
            buttonFontAttributes = new LabelAttributes();
            isFontAttributesInitialized = true;
            // The click handler is attached once per instance. The "Button" theme style key gives
            // the default button look.
            TypedContent.Click += OnButtonClick;
            ThemeManager.SetStyleKey(TypedContent, "Button");
        }

        public void ReadComplete()
        {
            isFontAttributesInitialized = true;
            // Applies the loaded font once reading has finished.
            UpdateTypedContent();
        }

        public override void Initialize()
        {
            base.Initialize();
            UpdateTypedContent();
            UpdateBackgroundColor();
        }

        private void OnButtonClick(object sender, RoutedEventArgs e)
        {
            // In design mode, clicks do not open the URL.
            if (!IsInDesignMode)
            {
                OpenUrl();
            }
        }

        protected override void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);
            if (e.PropertyName == "ComponentName")
            {
                textBlock.Text = ComponentName;
                // Reassigns the shared TextBlock as content after each text change.
                TypedContent.Content = textBlock;
                // Forward the text property change event so properties stay in sync
                OnPropertyChanged("Text");
            } else if (e.PropertyName == "TextFont")
            {
                if (isFontAttributesInitialized) // Avoid updating appearance until we know all attributes are loaded
                {
                    UpdateTypedContent();
                }
            } else if (e.PropertyName == "BackgroundColor" || e.PropertyName == "OverrideBackgroundColor")
            {
                UpdateBackgroundColor();
            }
        }

        private void UpdateBackgroundColor()
        {
            if (OverrideBackgroundColor)
                TypedContent.Background = BackgroundColor == null ? null : BackgroundColor.ConvertToBrush();
            else
            {
                TypedContent.ClearValue(Control.BackgroundProperty);
            }
        }

        private void UpdateTypedContent()
        {
            var attrs = TextFont;
            // Null attributes leave the current look unchanged.
            if (attrs != null)
            {
                this.textBlock.FontFamily = TypedContent.FontFamily = new FontFamily(attrs.FontFamily);
                this.textBlock.FontSize = TypedContent.FontSize = attrs.FontSize;
                this.textBlock.Foreground = TypedContent.Foreground = attrs.LabelColor.GetBrush();
                this.textBlock.FontWeight = TypedContent.FontWeight = attrs.IsBold ? FontWeights.Bold : FontWeights.Normal;
                this.textBlock.FontStyle = TypedContent.FontStyle = attrs.IsItalic ? FontStyles.Italic : FontStyles.Normal;
                // The underline is set only on the TextBlock, because the button control has no
                // TextDecorations property.
                this.textBlock.TextDecorations = attrs.IsUnderlined ? TextDecorations.Underline : null;
            }
        }
    }
}
