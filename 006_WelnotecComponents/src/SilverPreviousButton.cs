/*
 * A themed Button whose TextBlock content, initially "Previous", triggers GoToPrevious when
 * clicked, and which advertises GO_BACK_PATH as its one outcome. Font settings come from TextFont,
 * which GetLabelAttributes resolves from either the form font or the button's own attributes.
 * UpdateTypedContent copies those settings onto both the button and the TextBlock.
 * UpdateBackgroundColor applies a background colour only when OverrideBackgroundColor is set.
 * Initialize, ReadComplete and OnPropertyChanged are the points that push these settings onto the
 * controls.
 */
using NorbeTix.UI;
using NorbeTix.UI.Core;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Utilities;
using DecisionsFramework;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Utilities.validation;
using DecisionsFramework.Utilities.validation.Rules;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MediaColor = System.Windows.Media.Color;
using SilverColors = System.Windows.Media.Colors;

namespace Welnotec.Components
{
    public sealed class SilverPreviousButton : BasePreviousButton<Button>, IReadComplete
    {
        private string text;

        [WritableValue]
        [PropertyClassification(1, "Text", new[] { "Data" })]
        [EmptyStringRule(BreakLevel.Fatal)]
        public string Text
        {
            get { return text; }
            set
            {
                text = value;
                OnPropertyChanged("Text");
            }
        }

        private bool useFormFont;
        private LabelAttributes buttonFontAttributes;

        [WritableValue]
        [PropertyClassification(20, "Button Font Attributes", new[] { "View" })]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        public LabelAttributes TextFont
        {
            get
            {
                return GetLabelAttributes(useFormFont, buttonFontAttributes);
            }
            set
            {
                // A null assignment is stored as fresh LabelAttributes, so the own attributes are
                // never null after a set.
                buttonFontAttributes = value ?? new LabelAttributes();
                OnPropertyChanged("TextFont");
            }
        }

        [WritableValue]
        [PropertyClassification(15, "Use Form Font", new[] { "View" })]
        public bool UseFormFont
        {
            get
            {
                return useFormFont;
            }
            set
            {
                // TextFont is also named because its getter depends on useFormFont.
                ChangeProperty(ref useFormFont, value, "UseFormFont", "TextFont");
            }
        }


        private bool overrideBackgroundColor = false;
        [WritableValue]
        [PropertyClassification(45, "Override Background Color", new[] { "View" })]
        public bool OverrideBackgroundColor
        {
            get
            {
                return overrideBackgroundColor;
            }
            set
            {
                // BackgroundColor is also named because the colour is applied only while this flag
                // is set.
                ChangeProperty(ref overrideBackgroundColor, value, "OverrideBackgroundColor", "BackgroundColor");
            }
        }

        private DesignerColor backgroundColor = null;
        [WritableValue]
        [PropertyClassification(50, "Background Color", new[] { "View" })]
        [PropertyHiddenByValue("OverrideBackgroundColor", true, false)]
        public DesignerColor BackgroundColor
        {
            get
            {
                return backgroundColor;
            }

            set
            {
                ChangeProperty(ref backgroundColor, value, "BackgroundColor");
            }
        }

        private string cssClass;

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

        TextBlock textBlock = new TextBlock();
        /// <summary>
        /// TextFont changes update the controls only while this is true; the constructor and
        /// ReadComplete set it.
        /// </summary>
        private bool isFontAttributesInitialized;

        public SilverPreviousButton()
            :base(new Size(120,25))
        {
            textBlock.Text = "Previous";

            // Gives the own font attributes a value from the start, before any stored settings are
            // read.
            buttonFontAttributes = new LabelAttributes();
            isFontAttributesInitialized = true;

            // The button takes its look from the theme's "Button" style, and the TextBlock carries
            // the caption.
            ThemeManager.SetStyleKey(TypedContent, "Button");
            TypedContent.Content = textBlock;
            TypedContent.Click += OnButtonClick;
        }

        /// <summary>
        /// Unlike the image variant, there is no runtime check here; GoToPrevious itself ignores
        /// clicks outside runtime.
        /// </summary>
        private void OnButtonClick(object sender, RoutedEventArgs e)
        {
            GoToPrevious();
        }

        public override void Initialize()
        {
            // After base initialization, the current font and background are pushed onto the
            // controls.
            base.Initialize();
            UpdateTypedContent();
            UpdateBackgroundColor();
        }

        protected override void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);

            if (e.PropertyName == "ComponentName")
            {
                // The caption follows ComponentName, and a Text change is raised along with it.
                textBlock.Text = ComponentName;
                OnPropertyChanged("Text");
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

        private void UpdateBackgroundColor()
        {
            if(OverrideBackgroundColor)
                TypedContent.Background = BackgroundColor == null ? null : DesignerColorUtilities.ConvertToBrush(BackgroundColor);
            else
                TypedContent.ClearValue(Button.BackgroundProperty);
        }

        private void UpdateTypedContent()
        {
            LabelAttributes labelAttribs = TextFont;
            // Nothing changes when TextFont resolves to null.
            if (labelAttribs != null)
            {
                // Each setting goes to both the TextBlock and the Button so the two agree.
                textBlock.FontFamily = TypedContent.FontFamily = new FontFamily(labelAttribs.FontFamily);
                textBlock.FontSize = TypedContent.FontSize = labelAttribs.FontSize;
                textBlock.Foreground = TypedContent.Foreground = ColorUtilities.GetBrush(labelAttribs.LabelColor);
                textBlock.FontWeight = TypedContent.FontWeight = labelAttribs.IsBold ? FontWeights.Bold : FontWeights.Normal;
                textBlock.FontStyle = TypedContent.FontStyle = labelAttribs.IsItalic ? FontStyles.Italic : FontStyles.Normal;
                // Underline is set on the TextBlock only, since Button has no TextDecorations
                // property.
                textBlock.TextDecorations = labelAttribs.IsUnderlined ? TextDecorations.Underline : null;
            }
        }

        public void ReadComplete()
        {
            // After stored settings are read, the resolved font is applied again.
            isFontAttributesInitialized = true;
            UpdateTypedContent();
        }

        public override string[] PossibleOutcomeNames
        {
            // Overrides the empty base list so that the GO_BACK_PATH selected by GoToPrevious is
            // offered as an outcome.
            get
            {
                return new string[]
                {
                    GO_BACK_PATH,
                };
            }
        }
    }
}
