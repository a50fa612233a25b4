using System.Windows;
using Welnotec.Components.Form;

namespace Welnotec.Components
{
    /// <summary>
    /// Read-only rich text form component: shows the rich text (XML) it takes in under its Data
    /// Name, or its Default Value when the input is static, and hands that text on.
    /// </summary>
    public class SilverRichTextDisplay : DataContentBase<RichTextBlock, string>
    {
        public SilverRichTextDisplay()
            : base(new Size(200, 100))
        {
        }

        protected override string GetValue()
        {
            return TypedContent.XmlText;
        }

        protected override void SetValue(string value)
        {
            TypedContent.XmlText = value;
        }
    }
}
