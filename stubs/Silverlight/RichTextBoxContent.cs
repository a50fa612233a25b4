// Stands in for Silverlight's RichTextBox.ContentStart: the position before the first block of the box. WPF keeps
// the blocks in RichTextBox.Document, whose ContentStart is the same position; it stands here as a C# 14 extension
// property in System.Windows.Controls, where callers find RichTextBox.
using System.Windows.Documents;

namespace System.Windows.Controls
{
    public static class RichTextBoxContent
    {
        extension(RichTextBox box)
        {
            public TextPointer ContentStart
            {
                get { return box.Document.ContentStart; }
            }
        }
    }
}
