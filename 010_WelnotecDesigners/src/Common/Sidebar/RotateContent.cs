/*
 * A user control that shows an optional image followed by a text label, inside a content panel
 * that is rebuilt from scratch on each change. Both properties have change callbacks that rebuild
 * the content, so setting either one in XAML or code replaces the panel.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Markup;
using System.Windows.Controls.Primitives;

using Welnotec;
using Welnotec.Editors;
using NorbeTix.UI.Controls;

namespace Welnotec.Designers.Common.Sidebar
{
    public partial class RotateContent  : UserControl
    {
      
        public ImageSource ContentImageSource
        {
            get { return (ImageSource)GetValue(ContentImageSourceProperty); }
            set { SetValue(ContentImageSourceProperty, value); }
        }
        public static readonly DependencyProperty ContentImageSourceProperty =
            DependencyProperty.Register("ContentImageSource", typeof(ImageSource), typeof(RotateContent), new PropertyMetadata(null, new PropertyChangedCallback(OnContentImageSourceChanged)));
        
        public string ContentText
        {
            get { return (string)GetValue(ContentTextProperty); }
            set { SetValue(ContentTextProperty, value); }
        }

        /// <summary>
        /// When nothing is bound, the label shows the default text "Empty".
        /// </summary>
        public static readonly DependencyProperty ContentTextProperty =
            DependencyProperty.Register("ContentText", typeof(string), typeof(RotateContent), new PropertyMetadata("Empty", new PropertyChangedCallback(OnContentTextChanged)));
        
      
        static DependencyProperty Rotated = DependencyProperty.Register("Rotated", typeof(bool), typeof(RotateContent),
                new PropertyMetadata(false, OnRotateChange));

        /// <summary>
        /// The quarter turn and its centre follow the size on every arrange (UpdateTranform in
        /// RotateContent.Layout.cs), so no handler for Loaded or SizeChanged is needed.
        /// </summary>
        public RotateContent()
        {
            // This runs before any property is set, so the first panel built has no image and the
            // default text. Later property changes rebuild it.
            UpdateTranform(DesiredSize);
            ShowContent();
        }

        /// <summary>
        /// Shows the image (when set) before the text, on one line that the control then turns.
        /// </summary>
        private void ShowContent()
        {
            // A new panel replaces Content on each call, so the old image and text are dropped
            // rather than updated in place.
            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };
            // The image is added only when a source is set. It keeps its natural size, with 4
            // pixels of space before the text.
            if (ContentImageSource != null)
                panel.Children.Add(new Image { Source = ContentImageSource, Stretch = Stretch.None, Margin = new Thickness(0, 0, 4, 0) });
            panel.Children.Add(new TextBlock { Text = ContentText, VerticalAlignment = VerticalAlignment.Center });
            Content = panel;
        }

        private static void OnContentTextChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs eventArgs)
        {
            ((RotateContent)dependencyObject).ShowContent();
        }
        private static void OnContentImageSourceChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs eventArgs)
        {
            ((RotateContent)dependencyObject).ShowContent();
        }

        private static void OnRotateChange(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs eventArgs)
        {

        }

    }
}
