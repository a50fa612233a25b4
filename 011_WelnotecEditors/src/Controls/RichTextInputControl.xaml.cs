/*
 * Shows an open-editor button that pops up a window holding a rich text editor, and raises
 * TextEntered with the editor's portable XML text when the user confirms. One RichTextInputContent
 * is built in the constructor and reused for every window, and its OK and Cancel clicks are wired
 * there once. Setup seeds both the stored xmlText field and the editor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI.Controls.RichText;
using NorbeTix.UI.Controls.Layers;

using NorbeTix.UI.Dialogs;


namespace Welnotec.Editors.Controls
{
    public partial class RichTextInputControl : UserControl
    {
        SilverWindow window;
        RichTextInputContent content;
        
        public string xmlText;

        public event EventHandler<TextEnteredEventArgs> TextEntered;
        protected virtual void OnTextEntered(string xmlText)
        {
            // A null text raises nothing, so subscribers only ever receive a non-null string.
            if (xmlText != null)
            {
                TextEntered(this, new TextEnteredEventArgs(xmlText));
            }
        }

        public void Setup(string xmlText)
        {
            this.xmlText = xmlText;
            content.richTextEditor.XmlText = xmlText;
        }
        public class TextEnteredEventArgs : EventArgs
        {
            public string xmlText { get; private set; }
            public TextEnteredEventArgs(string xmlText)
            {
                this.xmlText = xmlText;
            }
        }
        public RichTextInputControl()
        {
            InitializeComponent();

            content = new RichTextInputContent();         
            content.oKButton.Click += new RoutedEventHandler(oKButton_Click);
            content.cancelButton.Click += new RoutedEventHandler(cancelButton_Click);

            NorbeTix.UI.Themes.ThemeManager.SetStyleKey(btnOpenEditor, "PropertyGridButton");
        }
        void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult to false is the only effect. The editor's text stays in the
            // shared content for the next opening.
            if (window != null)
                window.DialogResult = false;
        }

        void oKButton_Click(object sender, RoutedEventArgs e)
        {
            // Emptiness is judged on the plain text, so markup with no visible characters still
            // counts as empty. The window stays open so the user can retry.
            if (String.IsNullOrEmpty(content.richTextEditor.PlainText))
            {
                MessageDialog.Show("Required Field", "Text Cannot be Empty");
            }
            else
            {
                // The field is updated before the event fires, so handlers that read xmlText see
                // the new value.
                this.xmlText = content.richTextEditor.GetPortableText();

                OnTextEntered(xmlText);

                if (window != null)
                    window.DialogResult = true;
            }
        }


        private void btnOpenEditor_Click(object sender, RoutedEventArgs e)
        {
            // A new window is created per click but the same content instance is reused, so the
            // editor keeps its text between openings; it leaves the last window's frame first.
            if (window != null)
                window.Content = null;
            window = new SilverWindow(content)
            {
                Title = "Rich Text Input",
                CanClose = true,
                CanResize = true
            };          

            window.Show();
        }
    }
}
