/*
 * A read-only RichTextBox whose content comes from an XML string: setting XmlText, directly or
 * through a binding, fires OnXmlTextChanged, which hands the new string to
 * RichAreaUtils.LoadBlockCollectionFromXml.
 */
using NorbeTix.UI.Controls.RichText;
using System.Windows;
using System.Windows.Controls;

namespace Welnotec.Components.Page.Chat
{
    public class RichTextBlock : System.Windows.Controls.RichTextBox
    {
        public RichTextBlock()
        {
            this.IsReadOnly = true;
        }

        public string XmlText
        {
            get
            {
                return (string)GetValue(XmlTextProperty);
            }
            set
            {
                SetValue(XmlTextProperty, value);

            }
        }

        private static void OnXmlTextChanged(DependencyObject dependecyObject, DependencyPropertyChangedEventArgs e)
        {
            RichTextBlock richtextBlock = dependecyObject as RichTextBlock;
            RichAreaUtils.LoadBlockCollectionFromXml(richtextBlock, e.NewValue as string);
        }

        /// <summary>
        /// No default value is given, so it starts null, and the callback fires only when the value
        /// actually changes.
        /// </summary>
        public static readonly DependencyProperty XmlTextProperty = DependencyProperty.Register("XmlText", typeof(string), typeof(RichTextBlock), new PropertyMetadata(OnXmlTextChanged));
    }
}
