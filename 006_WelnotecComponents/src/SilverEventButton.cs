/*
 * Builds a themed Button component that, outside design mode, raises the form's Click event when
 * the button is released, and lists Click as its only provided event. Caption, font attributes and
 * background are designer properties whose setters raise change notifications. OnPropertyChanged
 * puts a Text change straight into the button content, sends LabelAttributes changes to
 * UpdateTypedContent and sends background changes to UpdateBackgroundColor. Initialize attaches
 * the click handler and then applies font and background from the current values.
 */
using System.ComponentModel;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Utilities.validation.Rules;
using NorbeTix.UI.Core;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Themes;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using NorbeTix.UI.Utilities;
using NorbeTix.UI;

namespace Welnotec.Components
{
    [Writable]
    public class SilverEventButton : ContentBase<Button>, ISilverFormPostbackComponent, ISilverFormEventsProvider
    {
        /// <summary>
        /// Default caption until the designer sets another; the constructor shows it as the content
        /// right away.
        /// </summary>
        private string text = "Raise Event";
        /// <summary>
        /// Gets or sets the text that will display on the button
        /// </summary>
        [WritableValue]
        [PropertyClassification(1, "Text", ComponentConstants.DATA_CATEGORY)]
        [EmptyStringRule]
        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                ChangeProperty(ref text, value, "Text");
            }
        }

        /// <summary>
        /// No value is assigned here or in the constructor, so this starts as null until the
        /// designer sets attributes.
        /// </summary>
        private LabelAttributes labelAttributes;
        private bool useFormFont = false;
        [WritableValue]
        [PropertyClassification(2, "Label Attributes", ViewComponentConstants.VIEW_OPTIONS_CATEGORY)]
        [PropertyHiddenByValue("UseFormFont", true)]
        public LabelAttributes LabelAttributes
        {
            get
            {
                // Sends the UseFormFont flag and the stored attributes to GetLabelAttributes. A
                // null result leaves the button font untouched in UpdateTypedContent.
                return GetLabelAttributes(useFormFont, labelAttributes);
            }
            set
            {
                // Null is stored as given; the getter and UpdateTypedContent decide what is shown.
                labelAttributes = value;
                OnPropertyChanged("LabelAttributes");
            }
        }
        [WritableValue]
        [PropertyClassification(15, "Use Form Font", ViewComponentConstants.VIEW_OPTIONS_CATEGORY)]
        public bool UseFormFont
        {
            get
            {
                return useFormFont;
            }
            set
            {
                // Also announces LabelAttributes, so switching the flag reapplies the font.
                ChangeProperty(ref useFormFont, value, "UseFormFont", "LabelAttributes");
            }
        }

        #region ISilverFormEventsProvider Members

        public SilverFormEvent[] ProvidedEvents
        {
            // Returns a new one-element array on every read. It lists only Click, the same event
            // OnClick raises.
            get { return new SilverFormEvent[] { SilverFormEvents.Click }; }
        }
        private bool overrideBackgroundColor = false;
        /// <summary>
        /// Gets or sets a value indicating whether the control should override its default background color.
        /// </summary>
        [WritableValue]
        [PropertyClassification(45, "Override Background Color", ViewComponentConstants.VIEW_OPTIONS_CATEGORY)]
        public bool OverrideBackgroundColor
        {
            get
            {
                return overrideBackgroundColor;
            }
            set
            {
                // BackgroundColor is announced too, so the brush is reapplied or cleared when the
                // override changes.
                ChangeProperty(ref overrideBackgroundColor, value, "OverrideBackgroundColor", "BackgroundColor");
            }
        }

        NorbeTix.UI.Utilities.DesignerColor backgroundColor = null;
        /// <summary>
        /// Gets or sets the control's background color.
        /// </summary>
        [WritableValue]
        [PropertyClassification(50, "Background Color", ViewComponentConstants.VIEW_OPTIONS_CATEGORY)]
        [PropertyHiddenByValue("OverrideBackgroundColor", true, false)]
        public NorbeTix.UI.Utilities.DesignerColor BackgroundColor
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
        [PropertyClassification(-5, "Css Class", ViewComponentConstants.VIEW_OPTIONS_CATEGORY)]
        [SelectStringEditor("CssClassList", SelectStringEditorType.ListOnly)]
        public string CssClass
        {
            get
            {
                return cssClass;
            }
            set
            {
                // Only stored and announced; no code in this class reads it.
                cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }

        #endregion
        public SilverEventButton()
            : base(new Size(120, 25))
        {
            // Shows the default caption as plain string content. Font and background wait until
            // Initialize.
            TypedContent.Content = Text;
            ThemeManager.SetStyleKey(TypedContent, "Button");
        }

        public override void Initialize()
        {
            base.Initialize();
            // In design mode no handler is attached, so clicking the component in the designer
            // raises no form event.
            if (!this.IsInDesignMode)
            {
                // Release mode fires Click when the mouse button is let go over the control, not
                // when it is pressed.
                this.TypedContent.ClickMode = ClickMode.Release;
                this.TypedContent.Click += OnClick;
            }
            // Applied after wiring, so the font and background reflect the values loaded before
            // initialization.
            UpdateTypedContent();
            UpdateBackgroundColor();
        }

        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);
            // A Text change always sets plain string content, which replaces any underlined
            // TextBlock that UpdateTypedContent built. A null caption shows as empty.
            if (e.PropertyName == "Text")
                TypedContent.Content = Text ?? string.Empty;
            else if (e.PropertyName == "LabelAttributes")
                this.UpdateTypedContent();
            else if (e.PropertyName == "BackgroundColor" || e.PropertyName == "OverrideBackgroundColor")
            {
                this.UpdateBackgroundColor();
            }
        }

        private void UpdateBackgroundColor()
        {
            // Override on: a chosen color becomes a brush, and no color gives a null Background.
            // Override off: ClearValue restores the styled or default Background.
            if (this.OverrideBackgroundColor)
                this.TypedContent.Background = this.BackgroundColor == null ? null : DesignerColorUtilities.ConvertToBrush(this.BackgroundColor);
            else
                this.TypedContent.ClearValue(Button.BackgroundProperty);
        }

        private void OnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // Reports the Click form event with this component as its source; the routed event
            // arguments are not used.
            SilverFormEvents.RaiseSilverFormEvents(this, SilverFormEvents.Click);
        }

        private void UpdateTypedContent()
        {
            // Read through the getter so UseFormFont is honoured. When it returns null, nothing on
            // the button changes.
            LabelAttributes labelAttrs = this.LabelAttributes;
            if (labelAttrs != null)
            {
                this.TypedContent.FontFamily = new FontFamily(labelAttrs.FontFamily);
                this.TypedContent.FontSize = labelAttrs.FontSize;
                this.TypedContent.Foreground = ColorUtilities.GetBrush(labelAttrs.LabelColor);
                this.TypedContent.FontWeight = (labelAttrs.IsBold ? FontWeights.Bold : FontWeights.Normal);
                this.TypedContent.FontStyle = (labelAttrs.IsItalic ? FontStyles.Italic : FontStyles.Normal);
                // Only the underlined case replaces the content, with a new TextBlock. Otherwise
                // Content keeps whatever it already holds, a plain string or an earlier TextBlock.
                if (labelAttrs.IsUnderlined)
                {
                    TextBlock underlinedText = new TextBlock();
                    underlinedText.TextDecorations = TextDecorations.Underline;
                    underlinedText.Text = this.Text;
                    this.TypedContent.Content = underlinedText;
                }
            }
        }
    }
}
