using Welnotec.Editors;
using System;
using NorbeTix.UI.Core;
using System.Windows.Controls;
using NorbeTix.UI.Utilities;
using System.Windows;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using NorbeTix.UI.LocalServices;

namespace Welnotec.Components
{
    /// <summary>
    /// Interface Layout: Single Text
    /// </summary>
    [SilverComponent("Label")]
    public class SilverTextBlock : ContentBase<TextBlock>, NorbeTix.UI.Export.IPrintExport, DecisionsFramework.Design.ConfigurationStorage.IReadComplete,
        DecisionsFramework.Design.ConfigurationStorage.IBeforeRead
    {

        #region Properites

        /// <summary>
        /// An object containing the text formatting for the label in the class LabelAttributes.
        /// </summary>
        protected LabelAttributes labelAttributes;

        /// <summary>
        /// Whether or not the tool will use the default font for the current form.
        /// </summary>
        bool useFormFont = false;

        /// <summary>
        /// The default label text to be displayed.
        /// Type: One line string.
        /// </summary>
        string text;

        /// <summary>
        /// The alignment of the label within the component.
        /// </summary>
        private LabelAlignment alignment;

        /// <summary>
        /// The vertical alignment of the label within the component.
        /// </summary>
        LabelVerticalAlignment labelVerticalAlignment = LabelVerticalAlignment.Center;

        /// <summary>
        /// The custom CSS string that can be applied to this control.
        /// </summary>
        private string cssClass;

        /// <summary>
        /// Indicates whether the label attributes have been initialized in the constructor.  This is needed
        /// to prevent the textblock from trying to be updated before it's been instantiated.
        /// </summary>
        private bool areLabelAttributesInitialized;

        /// <summary>
        /// Whether the text should be translated.
        /// </summary>
        bool translate = true;

        /// <summary>
        /// The default label text to be displayed.
        /// Type: One line string.
        /// </summary>
        [DecisionsFramework.Utilities.validation.Rules.EmptyStringRule]
        [WritableValue]
        [DecisionsFramework.Design.Properties.PropertyClassification(1, "Text", new string[] { "Data" })]
        public virtual string Text
        {
            get
            {
                return text;
            }
            set
            {
                // The notification is raised only on a real change. Assigning the same text again
                // does not re-translate or redraw it.
                if (text != value)
                {
                    text = value;
                    this.OnPropertyChanged("Text");
                }
            }
        }

        /// <summary>
        /// Whether the text should be translated.
        /// </summary>
        [DecisionsFramework.Design.Properties.PropertyClassification(40, "Translate Text", new string[] { "Data" })]
        public bool Translate
        {
            get
            {
                return translate;
            }
            set
            {
                // ChangeProperty is given the field by reference, so the notification uses the
                // "Translate" name.
                this.ChangeProperty(ref this.translate, value, "Translate");
            }
        }

        /// <summary>
        /// An object containing the text formatting for the label in the class LabelAttributes.
        /// </summary>
        [DecisionsFramework.Design.Properties.PropertyHiddenByValue("UseFormFont", true, true)]
        [WritableValue]
        [DecisionsFramework.Design.Properties.PropertyClassification(20, "Label Attributes", new string[] { "View" })]
        
        public LabelAttributes Attributes
        {
            get
            {
                return GetLabelAttributes(this.useFormFont, this.labelAttributes);
            }
            set
            {
                // A null assignment is replaced with a fresh instance, so the field is never null
                // after this setter runs.
                if (value == null)
                    this.labelAttributes = new LabelAttributes();
                else
                    this.labelAttributes = value;

                this.OnPropertyChanged("Attributes");
            }
        }

        /// <summary>
        /// Whether or not the tool will use the default font for the current form.
        /// </summary>
        [WritableValue]
        [DecisionsFramework.Design.Properties.PropertyClassification(15, "Use Form Font", new string[] { "View" })]
        public bool UseFormFont
        {
            get
            {
                return useFormFont;
            }
            set
            {
                // Attributes is also announced because its getter depends on useFormFont, so
                // toggling this changes what Attributes returns.
                this.ChangeProperty(ref this.useFormFont, value, "UseFormFont", "Attributes");
            }
        }

        /// <summary>
        /// The alignment of the label within the component.
        /// </summary>
        [WritableValue]
        [DecisionsFramework.Design.Properties.PropertyClassification(30, "Alignment", new string[] { "View" })]
        public LabelAlignment LabelAlignment
        {
            get
            {
                // An unset alignment displays and exports as Left.
                if (alignment == LabelAlignment.NotSet)
                    return LabelAlignment.Left;
                else
                    return alignment;
            }
            set
            {
                alignment = value;
                this.OnPropertyChanged("LabelAlignment");
            }
        }

        /// <summary>
        /// The vertical alignment of the label within the component.
        /// </summary>
        [WritableValue]
        [DecisionsFramework.Design.Properties.PropertyClassification(40, "Vertical Alignment", new string[] { "View" })]
        public LabelVerticalAlignment LabelVerticalAlignment
        {
            get
            {
                // An unset vertical alignment behaves as Center, matching the field's initial
                // value.
                if (this.labelVerticalAlignment == LabelVerticalAlignment.NotSet)
                    return LabelVerticalAlignment.Center;
                else
                    return this.labelVerticalAlignment;
            }
            set
            {
                this.labelVerticalAlignment = value;
                this.OnPropertyChanged("LabelVerticalAlignment");
            }
        }

        /// <summary>
        /// The custom CSS string that can be applied to this control.
        /// </summary>
        [WritableValue]
        [DecisionsFramework.Design.Properties.PropertyClassification(-5, "Css Class", new string[] { "View" })]
        [DecisionsFramework.Design.Properties.SelectStringEditor("CssClassList", default(DecisionsFramework.Design.Properties.SelectStringEditorType), true)]
        public virtual string CssClass
        {
            get { return cssClass; }
            set
            {
                cssClass = value;
                this.OnPropertyChanged("CssClass");
            }
        }
        
        #endregion
        
        #region Constructor and Initializers

        /// <summary>
        /// The constructor for the SilverTextBlock.
        /// </summary>
        public SilverTextBlock()
            : base(new Size(100d, 25d))
        {
            this.Text = "Text Block";
            // The flag is set before Attributes is assigned so that the setter's change
            // notification reaches UpdateTypedContent and the new TextBlock gets its font settings
            // at once.
            this.areLabelAttributesInitialized = true;
            this.Attributes = new LabelAttributes();
            // These notifications push the alignment getters' fallbacks (Left and Center when
            // unset) onto the TextBlock, since no setter has run yet.
            this.OnPropertyChanged("LabelAlignment");
            this.OnPropertyChanged("LabelVerticalAlignment");
        }

        /// <summary>
        /// Manufactures the text based on the translate method.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            if (!IsInDesignMode)
            {
                // Raising Text again at run time sends the stored text through translation, which
                // the Text handler skips in design mode. Designers therefore see the raw text.
                this.OnPropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Text"));
            }
        }

        #endregion
                
        #region ComponentBase Members

        /// <summary>
        /// Handles the OnPropertyChanged event and updates the view based on the changed property.
        /// </summary>
        /// <param name="sender">The object from which the component arose.</param>
        /// <param name="e">The property that has changed.</param>
        protected override void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);

            // Update the typed control when the property has been changed.
            if (e.PropertyName == "Attributes")
            {
                // Attribute changes made while the flag is false are only stored and are not
                // applied to the TextBlock.
                if (this.areLabelAttributesInitialized)
                {
                    this.UpdateTypedContent();
                }
            }

            // Update the typed control appearance when the Alignment changes.
            else if (e.PropertyName == "LabelAlignment")
            {
                switch (this.LabelAlignment)
                {
                    case LabelAlignment.Left:
                        (this.TypedContent as FrameworkElement).HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                        break;

                    case LabelAlignment.Right:
                        (this.TypedContent as FrameworkElement).HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                        break;

                    case LabelAlignment.Center:
                    // Any value other than Left or Right, including one added to the enum later,
                    // falls back to centring.
                    default:
                        (this.TypedContent as FrameworkElement).HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                        break;
                }
            }

            // Update the typed control appearance when the VerticalAlignment changes.
            else if (e.PropertyName == "LabelVerticalAlignment")
            {
                switch (this.LabelVerticalAlignment)
                {
                    case LabelVerticalAlignment.Top:
                        (this.TypedContent as FrameworkElement).VerticalAlignment = System.Windows.VerticalAlignment.Top;
                        break;

                    case LabelVerticalAlignment.Bottom:
                        (this.TypedContent as FrameworkElement).VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
                        break;

                    case LabelVerticalAlignment.Center:
                    // Any value other than Top or Bottom is treated as centred.
                    default:
                        (this.TypedContent as FrameworkElement).VerticalAlignment = System.Windows.VerticalAlignment.Center;
                        break;
                }
            }

            else if (e.PropertyName == "Text")
            {
                // A null Text is shown as an empty string rather than passed to translation or the
                // TextBlock.
                var value = this.Text ?? string.Empty;

                // Translate the text if necessary.
                if (!IsInDesignMode && this.Translate)
                    value = LocalServicesHelper.TranslationService.GetTranslation(value);

                // Update the text.
                this.TypedContent.Text = value;
            }
        }

        /// <summary>
        /// Updates the typed content based on the current attributes.
        /// </summary>
        private void UpdateTypedContent()
        {
            // This reads through the property, not the field, so the form-font choice in the
            // getter decides which attributes are applied.
            LabelAttributes attributes = this.Attributes;

            if (attributes != null)
            {
                // The font family is built from the attribute's name string each time the
                // attributes are applied.
                TypedContent.FontFamily = new System.Windows.Media.FontFamily(attributes.FontFamily);
                TypedContent.FontSize = attributes.FontSize;
                TypedContent.Foreground = ColorUtilities.GetBrush(attributes.LabelColor);
                TypedContent.FontWeight = attributes.IsBold ? System.Windows.FontWeights.Bold : System.Windows.FontWeights.Normal;
                TypedContent.FontStyle = (attributes.IsItalic) ? System.Windows.FontStyles.Italic : System.Windows.FontStyles.Normal;
                // Assigning null removes any underline that was set before.
                TypedContent.TextDecorations = attributes.IsUnderlined ? System.Windows.TextDecorations.Underline : null;
            }
        }
                
        #endregion

        #region IPrintExport Members

        /// <summary>
        /// Returns an ExportElement representation to be rendered in DOCX, PDF, etc.
        /// </summary>
        /// <param name="context">the export context containing DataSources data, required upload files, etc.</param>
        /// <returns>a content element with relevant text data to be placed in the report.</returns>
        public DecisionsFramework.Design.Page.Layouts.ExportElement Export(NorbeTix.UI.Export.PrintExportContext context)
        {
            // Export uses the untranslated Text, not the translated string shown on screen.
            var text = this.Text;
            var exportText = new DecisionsFramework.Design.Page.Layouts.ExportText { Text = text };
            // LabelAlignment never returns NotSet, so one of these cases always sets the
            // horizontal alignment.
            switch (this.LabelAlignment)
            {
                case LabelAlignment.Left:
                    exportText.HorizontalAlignment = DecisionsFramework.Design.Page.Layouts.ExportTextAlignment.Left;
                    break;
                case LabelAlignment.Center:
                    exportText.HorizontalAlignment = DecisionsFramework.Design.Page.Layouts.ExportTextAlignment.Center;
                    break;
                case LabelAlignment.Right:
                    exportText.HorizontalAlignment = DecisionsFramework.Design.Page.Layouts.ExportTextAlignment.Right;
                    break;
            }
            // LabelVerticalAlignment maps NotSet to Center, so every stored value reaches one of
            // these cases.
            switch (this.LabelVerticalAlignment)
            {
                case LabelVerticalAlignment.Top:
                    exportText.VerticalAlignment = DecisionsFramework.Design.Page.Layouts.ExportTextAlignment.Top;
                    break;
                case LabelVerticalAlignment.Center:
                    exportText.VerticalAlignment = DecisionsFramework.Design.Page.Layouts.ExportTextAlignment.Middle;
                    break;
                case LabelVerticalAlignment.Bottom:
                    exportText.VerticalAlignment = DecisionsFramework.Design.Page.Layouts.ExportTextAlignment.Bottom;
                    break;
            }
            return exportText;
        }
        
        #endregion
        
        #region IReadComplete Members

        /// <summary>
        /// Gets called once per instantiation of this class after it has been read in from the configuration
        /// storage and fully populated.
        /// </summary>
        public virtual void ReadComplete()
        {
            // This undoes BeforeRead. The single UpdateTypedContent call applies whatever
            // attributes and form-font choice were read.
            this.areLabelAttributesInitialized = true;
            this.UpdateTypedContent();
        }
        
        #endregion

        #region IBeforeRead Members

        /// <summary>
        /// Gets called once at the beginning of reading in this class from the configuration storage.
        /// </summary>
        public virtual void BeforeRead()
        {
            // Clearing the flag means the Attributes setter, run while values are read in, only
            // stores the value and does not restyle the TextBlock. ReadComplete then applies the
            // final attributes once.
            this.areLabelAttributesInitialized = false;
        }
        
        #endregion

        public override void Read(ReadStream stream)
        {
            // Base data is read first, so the translate flag is applied on top of it.
            base.Read(stream);

            // Read in the translate flag.
            if (stream.ContainsValue("Translate"))
                this.Translate = stream.GetValue<bool>("Translate");
        }

        public override void Save(WriteStream stream)
        {
            base.Save(stream);

            // Add in the translate flag.
            stream.Add("Translate", Translate);
        }

        public override void BeforeWrite()
        {
            base.BeforeWrite();

            // If the text should be translated, place the default value into the dictionary.
            if (this.Translate && !string.IsNullOrWhiteSpace(this.Text))
                LocalServicesHelper.TranslationService.GetTranslation(this.Text);
        }
    }
}
