/*
 * Read-only rich text box whose content comes from the XmlText dependency property; each new value
 * is passed, with the box itself, to RichAreaUtils.LoadBlockCollectionFromXml.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using NorbeTix.UI.Controls.RichText;

namespace Welnotec.Components.Form
{
    /// <summary>
    /// Extension to the RichTextBox.  This component allows text that is loaded into the data source to appear properly.
    /// </summary>
    public class RichTextBlock : RichTextBox
    {
        public RichTextBlock()
        {
            // Users cannot edit the displayed text.
            this.IsReadOnly = true;
        }
        public string XmlText
        {
            get
            {
                return (string)this.GetValue(XmlTextProperty);
            }

            set
            {
                this.SetValue(XmlTextProperty, value);
            }
        }


        /// <summary>
        /// Registered as a dependency property so it can be data bound; OnXmlTextChanged runs on
        /// every value change.
        /// </summary>
        public static readonly DependencyProperty XmlTextProperty =
            DependencyProperty.Register(
                "XmlText",
                typeof(string),
                typeof(RichTextBlock),
                new PropertyMetadata(OnXmlTextChanged));

        private static void OnXmlTextChanged(DependencyObject dependecyObject, DependencyPropertyChangedEventArgs e)
        {
            
            RichTextBlock hyperLinkHtmlViewer = dependecyObject as RichTextBlock;
            // A non-string new value reaches the loader as null.
            RichAreaUtils.LoadBlockCollectionFromXml(hyperLinkHtmlViewer, e.NewValue as string);
            
        }
    }
}
