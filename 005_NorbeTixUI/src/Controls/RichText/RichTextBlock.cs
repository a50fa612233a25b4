/*
 * A read-only RichTextBox whose content comes from the Xml dependency property: each change of
 * that value is loaded into the blocks through RichAreaUtils in runtime mode. TextWrapping maps to
 * the document's page width, with NoWrap setting it to 100000 and Wrap setting it back to NaN.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace NorbeTix.UI.Controls.RichText
{
    /// <summary>
    /// Simple wrapper to give RichTextBox an Xml-able property
    /// </summary>
    public class RichTextBlock : RichTextBox
    {
        /// <summary>
        /// The callback runs only when the value actually changes, so assigning the same XML again
        /// does not reload the blocks.
        /// </summary>
        public static readonly DependencyProperty XmlProperty = DependencyProperty.Register( "Xml", typeof( string ), typeof( RichTextBlock ), new PropertyMetadata( OnXmlChanged ) );

        public string Xml
        {
            get { return (string)GetValue( XmlProperty ); }
            set { this.SetValue( XmlProperty, value ); }
        }

        static void OnXmlChanged( DependencyObject dependecyObject, DependencyPropertyChangedEventArgs e )
        {
            var block = dependecyObject as RichTextBlock;
            if ( block != null )
            {
                // The two-argument loader uses isRuntime = true; a value that is not a string
                // arrives as null.
                RichAreaUtils.LoadBlockCollectionFromXml( block, e.NewValue as string );
            }
        }

        public RichTextBlock()
        {
            this.IsReadOnly = true;
        }

        /// <summary>
        /// Wrap breaks the text at the control's width; NoWrap keeps each paragraph on one line.
        /// </summary>
        public static readonly DependencyProperty TextWrappingProperty = DependencyProperty.Register( "TextWrapping", typeof( TextWrapping ), typeof( RichTextBlock ), new PropertyMetadata( TextWrapping.Wrap, OnTextWrappingChanged ) );

        public TextWrapping TextWrapping
        {
            get { return (TextWrapping)GetValue( TextWrappingProperty ); }
            set { this.SetValue( TextWrappingProperty, value ); }
        }

        static void OnTextWrappingChanged( DependencyObject dependecyObject, DependencyPropertyChangedEventArgs e )
        {
            var block = dependecyObject as RichTextBlock;
            if ( block != null && block.Document != null )
                block.Document.PageWidth = (TextWrapping)e.NewValue == TextWrapping.NoWrap ? 100000 : double.NaN;
        }
    }
}
