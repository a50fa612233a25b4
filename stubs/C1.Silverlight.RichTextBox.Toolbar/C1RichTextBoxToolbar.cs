// Stands in for ComponentOne's C1.Silverlight.RichTextBox.C1RichTextBoxToolbar: the formatting toolbar bound to an editor.
// It holds the editor it serves; it draws no buttons.
using System.Windows;
using System.Windows.Controls;

namespace C1.Silverlight.RichTextBox
{
    public class C1RichTextBoxToolbar : Control
    {
        public static readonly DependencyProperty RichTextBoxProperty =
            DependencyProperty.Register("RichTextBox", typeof(C1RichTextBox), typeof(C1RichTextBoxToolbar), new PropertyMetadata(null));

        public C1RichTextBox RichTextBox
        {
            get { return (C1RichTextBox)GetValue(RichTextBoxProperty); }
            set { SetValue(RichTextBoxProperty, value); }
        }
    }
}
