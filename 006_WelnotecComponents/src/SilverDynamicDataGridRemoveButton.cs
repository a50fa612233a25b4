/*
 * Builds a themed Button component whose default caption is "Remove", with designer-editable text,
 * font and background. Property setters raise change notifications. OnPropertyChanged sends
 * caption and font changes to UpdateTypedContent and background changes to UpdateBackgroundColor.
 * The caption lives in the base ComponentName, and a ComponentName change is announced again as
 * Text. Initialize applies content and background once from the current values, so the control is
 * correct even if no notification has arrived yet.
 */
using System.ComponentModel;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Utilities.validation.Rules;
using NorbeTix.UI.Core;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Themes;
using System.Windows.Controls;
using System.Windows;
using NorbeTix.UI;
using System.Windows.Media;
using NorbeTix.UI.Utilities;

namespace Welnotec.Components
{
    [SilverComponent("Data Grid Remove Button")]
    public class SilverDynamicDataGridRemoveButton : ContentBase<Button>, IReadComplete
    {
        
        /// <summary>
        /// While false, OnPropertyChanged does not rebuild the content for Text or TextFont
        /// changes. The constructor and ReadComplete both set it to true, and nothing in this class
        /// resets it.
        /// </summary>
        private bool isFontAttributesInitialized = false; 
        /// <summary>
        /// Designer font settings. The constructor fills this field and the TextFont setter
        /// replaces null with fresh defaults, so it always holds an instance.
        /// </summary>
        private LabelAttributes buttonFontAttributes;
        private bool useFormFont = false;
        [WritableValue]
        [PropertyClassification(20, "Button Font Attributes", ComponentConstants.COMMON_CATEGORY)]
        [PropertyHiddenByValue("UseFormFont", true)]
        public LabelAttributes TextFont
        {
            // Hands the UseFormFont flag and the stored attributes to GetLabelAttributes.
            // UpdateTypedContent copes with a null result by showing the caption as plain text.
            get
            {
                return GetLabelAttributes(useFormFont, buttonFontAttributes);
            }
            set
            {
                // Clearing the font replaces it with default attributes rather than storing null.
                if (value == null)
                    buttonFontAttributes = new LabelAttributes();
                else
                    buttonFontAttributes = value;
                // The field is written first, so the rebuild triggered through OnPropertyChanged
                // sees the new attributes.
                OnPropertyChanged("TextFont");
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
                // TextFont is announced too, because this flag changes what the TextFont getter
                // returns.
                ChangeProperty(ref useFormFont, value, "UseFormFont", "TextFont");
            }
        }
        /// <summary>
        /// Gets or sets the text displayed inside the remove button component
        /// </summary>
        [WritableValue]
        [PropertyClassification(1, "Text", ComponentConstants.DATA_CATEGORY)]
        [EmptyStringRule]
        public string Text
        {
            get
            {
                // The caption is stored in ComponentName; there is no separate field for it.
                return ComponentName;
            }
            set
            {
                this.ComponentName = value;
            }
        }

        /// <summary>
        /// Gets or sets the css class
        /// </summary>
        string cssClass;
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
                // Stored and announced only; this class never reads it.
                cssClass = value;
                OnPropertyChanged("CssClass");
            }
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
                // Announces BackgroundColor as well, so the brush is reapplied or cleared when the
                // override is switched.
                ChangeProperty(ref overrideBackgroundColor, value, "OverrideBackgroundColor", "BackgroundColor");
            }
        }

        /// <summary>
        /// Stays null until a color is chosen. If the override is on while it is null, the
        /// Background becomes null.
        /// </summary>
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

        /// <summary>
        /// One TextBlock instance serves as the content on every rebuild, giving the caption a
        /// place to carry an underline, which Button lacks.
        /// </summary>
        private TextBlock textBlock = new TextBlock();
        /// <summary>
        /// Initializes a new instance of the remove button.
        /// </summary>
        public SilverDynamicDataGridRemoveButton()
            : base(new Size(120, 25))
        {
            // Filled before the flag is raised and before the caption is set, so a rebuild
            // triggered by the caption has attributes to read.
            this.buttonFontAttributes = new LabelAttributes();
            this.isFontAttributesInitialized = true;
            // Applies the "Button" theme style. That style's Background shows through whenever
            // UpdateBackgroundColor clears the local value.
            ThemeManager.SetStyleKey(TypedContent, "Button");
            // The default caption goes into ComponentName. Because the flag is already raised, any
            // resulting Text notification rebuilds the content.
            this.Text = "Remove";
        }

        public void ReadComplete()
        {
            // Raises the same flag as the constructor, so content keeps updating on Text and
            // TextFont changes after stored values are read.
            isFontAttributesInitialized = true;
        }

        /// <summary>
        /// Initializes the underlying UI element
        /// </summary>
        public override void Initialize()
        {
            // Base setup comes first, then content and background are pushed from current values
            // without waiting for a change notification.
            base.Initialize();
            UpdateTypedContent();
            UpdateBackgroundColor();
        }

        private void UpdateTypedContent()
        {
            // Fetched through the getter so the UseFormFont setting is respected.
            LabelAttributes labelAttrs = this.TextFont;
            if (labelAttrs != null)
            {
                // The Button gets font family, size, color, weight and style. For example,
                // IsItalic true with IsBold false gives FontStyles.Italic and FontWeights.Normal.
                this.TypedContent.FontFamily = new FontFamily(labelAttrs.FontFamily);
                this.TypedContent.FontSize = labelAttrs.FontSize;
                this.TypedContent.Foreground = ColorUtilities.GetBrush(labelAttrs.LabelColor);
                this.TypedContent.FontWeight = (labelAttrs.IsBold ? FontWeights.Bold : FontWeights.Normal);
                this.TypedContent.FontStyle = (labelAttrs.IsItalic ? FontStyles.Italic : FontStyles.Normal);
                // The underline is applied to the TextBlock, and null clears an underline left by
                // an earlier rebuild.
                textBlock.TextDecorations = labelAttrs.IsUnderlined ? TextDecorations.Underline : null;
                // A null caption becomes an empty string.
                textBlock.Text = this.Text ?? string.Empty;
                this.TypedContent.Content = textBlock;
            }
            else
            {
                // With no attributes, the caption is assigned as a plain string.
                this.TypedContent.Content = this.Text;
            }
        }

        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Base handling first; unmatched property names need nothing more.
            base.OnPropertyChanged(sender, e);
            if (e.PropertyName == "ComponentName")
            {
                // Announces Text as well, since Text reads ComponentName.
                base.OnPropertyChanged("Text");
            }
            else if (e.PropertyName == "TextFont" || e.PropertyName == "Text")
            {
                // No rebuild while the flag is false.
                if (isFontAttributesInitialized)
                    this.UpdateTypedContent();
            }
            else if (e.PropertyName == "BackgroundColor" || e.PropertyName == "OverrideBackgroundColor")
            {
                this.UpdateBackgroundColor();
            }
        }

        private void UpdateBackgroundColor()
        {
            // Override on: a chosen color is converted to a brush, and a missing color leaves
            // Background null. Override off: ClearValue drops the local value so the styled or
            // default Background returns.
            if (this.OverrideBackgroundColor)
                this.TypedContent.Background = this.BackgroundColor == null ? null : DesignerColorUtilities.ConvertToBrush(this.BackgroundColor);
            else
                this.TypedContent.ClearValue(Button.BackgroundProperty);
        }
       
    }
}
