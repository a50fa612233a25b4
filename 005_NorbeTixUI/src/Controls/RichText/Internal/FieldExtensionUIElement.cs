/*
 * Rich-text run that shows a field extension's label in square brackets and keeps the extension's
 * identifier in the run's Id. Setting Label rewrites Text and copies FieldExtensionID into Id. If
 * Label or FieldExtensionID is read before being set, it falls back to parsing Text or reading Id,
 * and the value found is cached.
 */
using System;
using System.Text.RegularExpressions;
using C1.Silverlight.RichTextBox.Documents;
using NorbeTix.UI.Providers;

namespace NorbeTix.UI.Controls.RichText.Internal
{
    public class FieldExtensionUIElement : C1Run
    {
        const string LABEL_REGEX = @"^\[(.+)\]$";

        string label;
        public string Label
        {
            get
            {
                return label ?? (label = GetLabelFromText());
            }
            set
            {
                label = value;
                UpdateVisual();
            }
        }

        string extensionId;
        public string FieldExtensionID
        {
            // Set FieldExtensionID before Label, because Label's setter copies the current
            // identifier into Id; if it is not set, Id just keeps its old value.
            get { return extensionId ?? (extensionId = this.Id); }
            set { extensionId = value; }
        }

        private void UpdateVisual()
        {
            this.Id = FieldExtensionID;
            Text = string.Format("[{0}]", label);
        }

        private string GetLabelFromText()
        {
            if (!string.IsNullOrEmpty(Text))
            {
                // Example: Text "[Total]" gives "Total", and any text not wrapped in brackets
                // gives an empty string.
                var regEx = new Regex(LABEL_REGEX, RegexOptions.Singleline);
                if (regEx.IsMatch(Text))
                {
                    var matches = regEx.Match(Text);
                    return matches.Groups[1].Value.Trim();
                }
            }
            return string.Empty;
        }
    }
}
