using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using DecisionsFramework.Design.Flow.Annotations;

namespace Welnotec.Designers.Flows.AnnotationViews
{
    /// <summary>
    /// Shows a plain text note of a flow: the rectangle annotation's box, with the note's text in
    /// it. Selecting, moving, resizing, editing and deleting are the rectangle view's.
    /// </summary>
    public sealed class SimpleTextAnnotationView : RectangleAnnotationView, IAnnotationView
    {
        private readonly TextBlock text = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(4) };

        public SimpleTextAnnotationView(SimpleAnnotation annotation)
            : base(annotation)
        {
            this.text.SetBinding(TextBlock.TextProperty, new Binding("Text"));
            this.text.DataContext = annotation;
            this.Content = this.text;
        }

        /// <summary>The text follows the annotation object the server sends in place of the old one.</summary>
        void IAnnotationView.Update(FlowAnnotation annotation)
        {
            this.Update(annotation);
            this.text.DataContext = this.Annotation;
        }
    }
}
