/*
 * Wraps a rich text editor control as a form data component whose value is portable rich text,
 * with designer-set initial XML, CSS class, default font and default size. Property setters raise
 * change notifications, and OnPropertyChanged pushes each new value into the editor, so setting a
 * property both stores it and updates the control. Read and Save persist the plain-text flag under
 * "sendPlain" alongside the base data. When rules request data, ProduceDataForRules either defers
 * to the base data or emits the editor text, with custom HTML converted to ASCII, under DataName
 * for each matching outcome path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using NorbeTix.UI.Controls;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties;
using DecisionsFramework;
using DecisionsFramework.Utilities;
using System.ComponentModel;
using DecisionsFramework.Design.Properties.Attributes;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Controls.RichText;

namespace Welnotec.Components
{
    public class SilverRichTextBox : DataContentBase<RichTextEditor, string>, ISilverFormRuleDataProducerEx
    {
        /// <summary>
        /// Backing field only; the editor control is updated from it in OnPropertyChanged, not in
        /// the setter.
        /// </summary>
        private string xmlText;

        [PropertyHidden]
        public override string DefaultValue { get; set; }

        [PropertyHiddenByValue(nameof(StaticInput), true)]
        [WritableValue()]
        [RichTextInputEditor(true)]
        [PropertyClassification(1, "RichText", new string[] { "Data" })]
        public string XmlText
        {
            get { return xmlText; }
            set
            {
                xmlText = value;
                OnPropertyChanged("XmlText");
            }
        }

        /// <summary>
        /// Defaults to true, and Read overwrites it only when the stream holds "sendPlain", so a
        /// stream without that key leaves converted text going to rules.
        /// </summary>
        private bool sendPlainTextToRules = true;

        [WritableValue()]
        [PropertyClassification(2, "Send Plain Text to Rules", new string[] { "Data" })]
        public bool SendPlainTextToRules
        {
            get { return sendPlainTextToRules; }
            set { this.ChangeProperty(ref sendPlainTextToRules, value, nameof(SendPlainTextToRules)); }
        }

        private string cssClass;

        [WritableValue()]
        [PropertyClassification(-5, "Css Class", new string[] { "View" })]
        [SelectStringEditor(nameof(CssClassList))]
        public string CssClass
        {
            get { return cssClass; }
            set
            {
                cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }

        #region Default Font & Size

        private string defaultFont;

        [WritableValue()]
        [PropertyClassification(2, "Default Font", new string[] { "Data" })]
        [SelectStringEditor(nameof(EditorFonts))]
        public string DefaultFont
        {
            get { return defaultFont; }
            set
            {
                defaultFont = value;
                OnPropertyChanged("DefaultFont");
            }
        }

        /// <summary>
        /// Kept as a string so the select editor can offer EditorFontsSize entries; the default "9"
        /// parses to 9.0 in DefaultFontSize.
        /// </summary>
        private string defaultFontSizeString = "9";

        [WritableValue()]
        [PropertyClassification(2, "Default Font Size", new string[] { "Data" })]
        [SelectStringEditor(nameof(EditorFontsSize))]
        public string DefaultFontSizeString
        {
            get { return defaultFontSizeString; }
            set
            {
                defaultFontSizeString = value;
                OnPropertyChanged("DefaultFontSizeString");
            }
        }

        /// <summary>
        /// The setter discards input, and the getter parses the string on every read, so a
        /// non-numeric string throws FormatException here while a null string yields 0.
        /// </summary>
        [PropertyHidden]
        public double DefaultFontSize
        {
            get { return Convert.ToDouble(defaultFontSizeString); }
            set { }
        }

        #endregion

        /// <summary>
        /// Filled once in the constructor from the editor's font list and used as the choice list
        /// for DefaultFont.
        /// </summary>
        [PropertyHidden]
        public string[] EditorFonts { get; set; }

        /// <summary>
        /// The editor's numeric sizes turned into strings so DefaultFontSizeString can be picked
        /// from them.
        /// </summary>
        [PropertyHidden]
        public string[] EditorFontsSize { get; set; }

        public override void Read(ReadStream stream)
        {
            base.Read(stream);

            if (stream.ContainsValue("sendPlain"))
                this.sendPlainTextToRules = stream.GetValue<bool>("sendPlain");
        }

        /// <summary>
        /// Writes the flag after the base data under the same key Read looks for, so the two stay
        /// paired.
        /// </summary>
        public override void Save(WriteStream stream)
        {
            base.Save(stream);
            stream.Add("sendPlain", this.sendPlainTextToRules);
        }
        
        /// <summary>
        /// Gives the designer a default 600 by 150 size, then snapshots the font and size lists
        /// from the freshly created editor.
        /// </summary>
        public SilverRichTextBox() : base(new Size(600, 150))
        {
            TypedContent.ToolbarDisplayMode = ToolbarDisplayMode.SingleRow;

            EditorFonts = TypedContent.GetEditorFonts();
            EditorFontsSize = TypedContent.GetEditorFontSizes().Select(s => s.ToString()).ToArray();
        }

        protected override string GetValue()
        {
            // If the text is empty, TypedContent.Xml won't give us an empty string,
            // but only a zero-width spacer. Checking and returning an empty string in this case.
            if (StringUtils.GetAsciiText(TypedContent.XmlText) == "&#x200b;")
                return string.Empty;

            // Not using TextableContent.Xml since we may want to add custom styles to this content.
            return TypedContent.GetPortableText();
        }

        /// <summary>
        /// Null becomes an empty string, so the editor is never handed null.
        /// </summary>
        protected override void SetValue(string value)
        {
            TypedContent.XmlText = value ?? string.Empty;
        }

        /// <summary>
        /// Adds a "must be specified" issue when the editor's plain text is blank and the component
        /// is required on at least one outcome; a null base result counts as no issues.
        /// </summary>
        public override ValidationIssue[] GetRuntimeValidationIssues()
        {
            var list = new List<ValidationIssue>(base.GetRuntimeValidationIssues() ?? new ValidationIssue[0]);

            if (string.IsNullOrWhiteSpace(TypedContent.PlainText) && !ArrayUtilities.IsEmpty(RequiredOnOutputs))
                list.Add(new ValidationIssue(this, $"'{DataName ?? ""}' must be specified"));
                
            return list.ToArray();
        }

        /// <summary>
        /// Runs the base handling first, then copies the changed designer property onto the editor
        /// control.
        /// </summary>
        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);

            if (e.PropertyName == nameof(XmlText))
            {
                // Not using TextableContent.Xml since it has some issues on getting/setting random XML.
                TypedContent.XmlText = XmlText;
            }
            else if (e.PropertyName == nameof(DefaultFont))
            {
                // if it's empty or null, do not change otherwise it throws error on FontFamily.
                if (!string.IsNullOrWhiteSpace(defaultFont))
                    TypedContent.UpdateFontFamily(new FontFamily(defaultFont));
            }
            else if (e.PropertyName == nameof(DefaultFontSizeString))
            {
                if (!string.IsNullOrWhiteSpace(defaultFontSizeString))
                    TypedContent.UpdateFontSize(Convert.ToDouble(defaultFontSizeString) / 0.75); // 0.75 is the pt conversion.
            }
        }

        /// <summary>
        /// With the flag off the base data is returned unchanged; with it on, the editor text is
        /// built here per outcome path.
        /// </summary>
        public Dictionary<string, Dictionary<string, object>> ProduceDataForRules(string[] outcomePaths)
        {
            if (!this.SendPlainTextToRules)
            {
                return base.ProduceData(outcomePaths);
            }
            else
            {
                var outcomeObjects = new Dictionary<string, Dictionary<string, object>>();

                // A null outcomePaths array is treated as empty, giving an empty result
                // dictionary.
                foreach (var outcomePath in outcomePaths ?? new string[0])
                {
                    var objects = new Dictionary<string, object>();

                    // A value is produced only when DataName is non-blank and the path appears in
                    // RequiredOnOutputs or OptionalOnOutputs; for paths {"Done","Cancel"} with
                    // only "Done" required, only "Done" gets an entry.
                    if (
                        !string.IsNullOrWhiteSpace(DataName) && (
                        (RequiredOnOutputs != null && Array.IndexOf(RequiredOnOutputs, outcomePath) != -1) ||
                        (OptionalOnOutputs != null && Array.IndexOf(OptionalOnOutputs, outcomePath) != -1))
                        )
                    {
                        var value = GetValue() ?? string.Empty;
                        value = StringUtils.ConvertCustomHtmlToAscii(value); // &nbsp; → space, etc

                        objects.Add(DataName, value);
                    }

                    // Paths that produced no value are left out entirely instead of mapping to an
                    // empty dictionary.
                    if (objects.Count > 0)
                        outcomeObjects.Add(outcomePath, objects);
                }

                return outcomeObjects;
            }
        }
    }
}
