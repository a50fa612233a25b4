/*
 * Builds a HyperlinkButton component that, outside design mode, raises the form's Click event on
 * release. It has designer properties for caption, font, horizontal and vertical alignment, an
 * underline option, a translate flag and a CSS class. OnPropertyChanged maps each handled change
 * onto the HyperlinkButton: Text becomes plain content, LabelAttributes goes through
 * UpdateTypedContent, and the two alignment enums become WPF alignment values. Alignment is
 * applied only when those properties change, so the constructor presets the values that match the
 * field defaults. Initialize attaches the click handler and applies the font once.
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
using NorbeTix.UI;
using System.Windows.Media;
using System.Windows.Documents;
using NorbeTix.UI.Utilities;

namespace Welnotec.Components
{
    [Writable]
    public class SilverEventHyperlink : ContentBase<HyperlinkButton>, ISilverFormPostbackComponent, ISilverFormEventsProvider
    {
        /// <summary>
        /// Default caption, assigned as the link content in the constructor.
        /// </summary>
        private string text = "Raise Event";
        /// <summary>
        /// Gets or sets the text that will display on the link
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
        /// Stored and announced; no code in this class reads it to alter the caption.
        /// </summary>
        private bool translate = true;
        [WritableValue]
        [PropertyClassification(16, "Translate Text", ViewComponentConstants.VIEW_OPTIONS_CATEGORY)]
        public bool Translate
        {
            get
            {
                return translate;
            }
            set
            {
                ChangeProperty(ref translate, value, "Translate");
            }
        }

        /// <summary>
        /// Starts null; it holds a value only once the designer sets attributes.
        /// </summary>
        private LabelAttributes labelAttributes;
        private bool useFormFont = false;
        [WritableValue]
        [PropertyClassification(20, "Label Attributes", ViewComponentConstants.VIEW_OPTIONS_CATEGORY)]
        [PropertyHiddenByValue("UseFormFont", true)]
        public LabelAttributes LabelAttributes
        {
            get
            {
                // The UseFormFont flag and the stored attributes go to GetLabelAttributes. A null
                // result makes UpdateTypedContent leave the link unchanged.
                return GetLabelAttributes(useFormFont, labelAttributes);
            }
            set
            {
                // Null is kept as given; no default is substituted.
                labelAttributes = value;
                OnPropertyChanged("LabelAttributes");
            }
        }
        /// <summary>
        /// Mapped onto HorizontalAlignment only in OnPropertyChanged.
        /// </summary>
        private LabelAlignment alignment = LabelAlignment.Left;
        [WritableValue]
        [PropertyClassification(30, "Alignment", ViewComponentConstants.VIEW_OPTIONS_CATEGORY)]
        public LabelAlignment LabelAlignment
        {
            get
            {
                return alignment;
            }
            set
            {
                ChangeProperty(ref alignment, value, "LabelAlignment");
            }
        }
        /// <summary>
        /// Middle has no same-named WPF value; it reaches VerticalAlignment.Center through the
        /// default branch of the switch.
        /// </summary>
        private LabelVerticalAlignment labelVerticalAlignment = LabelVerticalAlignment.Middle;
        [WritableValue]
        [PropertyClassification(40, "Vertical Alignment", ViewComponentConstants.VIEW_OPTIONS_CATEGORY)]
        public LabelVerticalAlignment LabelVerticalAlignment
        {
            get
            {
                return labelVerticalAlignment;
            }
            set
            {
                ChangeProperty(ref labelVerticalAlignment, value, "LabelVerticalAlignment");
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
                // Also announces LabelAttributes, so switching the flag reapplies the font through
                // UpdateTypedContent.
                ChangeProperty(ref useFormFont, value, "UseFormFont", "LabelAttributes");
            }
        }
        private ShowUnderlineOptions showUnderline;
        [WritableValue]
        [PropertyClassification(21, "Show Underline", ViewComponentConstants.VIEW_OPTIONS_CATEGORY)]
        public ShowUnderlineOptions ShowUnderline
        {
            get
            {
                return showUnderline;
            }
            set
            {
                // Stored and announced only. OnPropertyChanged has no branch for ShowUnderline, so
                // any underline still comes from LabelAttributes.IsUnderlined.
                showUnderline = value;
                OnPropertyChanged("ShowUnderline");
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
                // Kept and announced; nothing in this class reads it.
                cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }
        /// <summary>
        /// Default size is 100 by 20.
        /// </summary>
        public SilverEventHyperlink()
            : base(new Size(100, 20))
        {
            // Preset to Left and Center to match the alignment field defaults, because
            // OnPropertyChanged applies alignment only when those properties change.
            TypedContent.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            TypedContent.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            TypedContent.Content = Text;
        }

        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);
            // Base handling runs first. A Text change sets plain string content, which replaces an
            // underlined TextBlock; null shows as empty.
            if (e.PropertyName == "Text")
                TypedContent.Content = Text ?? string.Empty;
            else if (e.PropertyName == "LabelAttributes")
                this.UpdateTypedContent();
            else if (e.PropertyName == "LabelAlignment")
            {
                // Left and Right map to the same-named HorizontalAlignment values; any other
                // LabelAlignment value falls to Center.
                switch (this.LabelAlignment)
                {
                    case LabelAlignment.Left:
                        this.TypedContent.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                        break;
                    case LabelAlignment.Right:
                        this.TypedContent.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                        break;
                    default:
                        this.TypedContent.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                        break;
                }
            }
            else if (e.PropertyName == "LabelVerticalAlignment")
            {
                // Top and Bottom map directly. Middle, like any other value, becomes
                // VerticalAlignment.Center.
                switch (this.LabelVerticalAlignment)
                {
                    case LabelVerticalAlignment.Top:
                        this.TypedContent.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                        break;
                    case LabelVerticalAlignment.Bottom:
                        this.TypedContent.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
                        break;
                    default:
                        this.TypedContent.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                        break;
                }
            }
        }

        private void UpdateTypedContent()
        {
            // Fetched through the getter so UseFormFont is respected. A null result changes
            // nothing.
            LabelAttributes labelAttrs = this.LabelAttributes;
            if (labelAttrs != null)
            {
                // Font family, size, color, weight and style go on the HyperlinkButton. For
                // example, IsBold true gives FontWeights.Bold.
                this.TypedContent.FontFamily = new FontFamily(labelAttrs.FontFamily);
                this.TypedContent.FontSize = labelAttrs.FontSize;
                this.TypedContent.Foreground = ColorUtilities.GetBrush(labelAttrs.LabelColor);
                this.TypedContent.FontWeight = (labelAttrs.IsBold ? FontWeights.Bold : FontWeights.Normal);
                this.TypedContent.FontStyle = (labelAttrs.IsItalic ? FontStyles.Italic : FontStyles.Normal);
                // Only when underlined is the content replaced, by a new TextBlock carrying the
                // caption. Otherwise the current content is left as it is.
                if(labelAttrs.IsUnderlined)
                {
                    TextBlock underlinedText = new TextBlock();
                    underlinedText.TextDecorations = TextDecorations.Underline;
                    underlinedText.Text = this.Text;
                    this.TypedContent.Content = underlinedText;
                }
            }
        }

        public override void Initialize()
        {
            base.Initialize();
            // No handler in design mode, so the designer never raises the form event.
            if (!this.IsInDesignMode)
            {
                // Release mode fires Click when the mouse button is let go over the link.
                this.TypedContent.ClickMode = ClickMode.Release;
                this.TypedContent.Click += OnClick;
            }
            // Only the font is applied here; this component has no background properties.
            this.UpdateTypedContent();
        }

        #region ISilverFormEventsProvider Members

        public SilverFormEvent[] ProvidedEvents
        {
            // A fresh array listing only Click is returned on every read, matching what OnClick
            // raises.
            get { return new SilverFormEvent[] { SilverFormEvents.Click }; }
        }

        #endregion

        private void OnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // Raises the Click form event with this link as the source; the event arguments go
            // unused.
            SilverFormEvents.RaiseSilverFormEvents(this, SilverFormEvents.Click);
        }
    }
}
