/*
 * Rich-text run that shows a data field as its key in square brackets. Setting FieldKey rewrites
 * Text to "[key]". Reading it before it is set parses the key out of Text once and caches the
 * result.
 */
using System;
using System.Text.RegularExpressions;
using C1.Silverlight.RichTextBox;
using C1.Silverlight.RichTextBox.Documents;
using NorbeTix.UI.Providers;

namespace NorbeTix.UI.Controls.RichText.Internal
{
    public class DataFieldUIElement : C1Run
    {
        const string FIELD_REGEX = @"^\[(.+)\]$";

        
        string fieldKey;

        public string FieldKey
        {
            get
            { 
                if (fieldKey == null)
                    fieldKey = GetFieldKeyFromText();
                return fieldKey;
            }
            set
            {
                fieldKey = value;
                UpdateVisual();
            }
        }

        private string GetFieldKeyFromText()
        {
            if (!string.IsNullOrEmpty(Text))
            {
                // Example: Text "[ Customer ]" gives "Customer". Text not wrapped in brackets
                // gives an empty string. That empty string is cached as well, because only null
                // triggers parsing again.
                var regEx = new Regex(FIELD_REGEX, RegexOptions.Singleline);
                if (regEx.IsMatch(Text))
                {
                    var matches = regEx.Match(Text);
                    
                    return matches.Groups[1].Value.Trim();
                }
            }
            return string.Empty;
        }
        

        private void UpdateVisual()
        {
            Text = string.Format("[{0}]", fieldKey);
        }
    }
}
