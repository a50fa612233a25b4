/*
 * Defines a templatable text control whose Text, TextAlignment and TextDecorations are dependency
 * properties, so a style or control template can bind to them. TableView creates one per visible
 * text or field item and fills these properties from the item's style and value.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace NorbeTix.UI.Controls.Matrix
{
	public class TableCellTextElement : Control
	{
		/// <summary>
		/// Registered with no metadata, so Text defaults to null until TableView assigns it.
		/// </summary>
		public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof (TableCellTextElement), null); 
		public string Text
		{
			get { return this.GetValue(TextProperty)as string; }
			set { this.SetValue(TextProperty, value); }
		}

        /// <summary>
        /// Defaults to Left when neither code nor style sets it.
        /// </summary>
        public static readonly DependencyProperty TextAlignmentProperty = DependencyProperty.Register("TextAlignment", typeof(TextAlignment), 
            typeof(TableCellTextElement), new PropertyMetadata(TextAlignment.Left));
        public TextAlignment TextAlignment
        {
            get { return (TextAlignment)this.GetValue(TextAlignmentProperty); }
            set { this.SetValue(TextAlignmentProperty, value); }
        }

        /// <summary>
        /// The null default means no decorations; TableView assigns Underline or null explicitly
        /// whenever the item has text attributes.
        /// </summary>
        public static readonly DependencyProperty TextDecorationsProperty = DependencyProperty.Register("TextDecorations", typeof(TextDecorationCollection), 
            typeof(TableCellTextElement), new PropertyMetadata(null));
        public TextDecorationCollection TextDecorations
        {
            get { return (TextDecorationCollection)this.GetValue(TextDecorationsProperty); }
            set { this.SetValue(TextDecorationsProperty, value); }
        }
	}
}
