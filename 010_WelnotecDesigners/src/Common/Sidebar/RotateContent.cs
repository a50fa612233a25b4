using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Markup;
using System.Windows.Controls.Primitives;

using NorbeTix.UI.Collections;
using ControlExtended;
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
        /// When no text is set, the default value is the literal "Empty".
        /// </summary>
        public static readonly DependencyProperty ContentTextProperty =
            DependencyProperty.Register("ContentText", typeof(string), typeof(RotateContent), new PropertyMetadata("Empty", new PropertyChangedCallback(OnContentTextChanged)));
        
      
        static DependencyProperty Rotated = DependencyProperty.Register("Rotated", typeof(bool), typeof(RotateContent),
                new PropertyMetadata(false, OnRotateChange));

        /// <summary>
        /// The centre set here uses ActualWidth and ActualHeight, which are zero before the first
        /// layout. The Loaded and SizeChanged handlers recompute it once real sizes exist.
        /// </summary>
        public RotateContent()
        {
            InitializeComponent();


            this.PointTransform.CenterX = this.ActualWidth / 2;
            this.PointTransform.CenterY = this.ActualHeight / 2;
            // A rotation of -90 turns the content to read bottom-to-top, for use in the narrow
            // folded-pane strip.
            this.PointTransform.Rotation = -90;

            this.Loaded += (s, e) => ResizeControl();
            this.SizeChanged += delegate
            {
                ResizeControl();
            };

           


        }


        /// <summary>
        /// Keeps the rotation centred on the control's current size. Without this, the content
        /// would pivot around the top-left corner after a resize.
        /// </summary>
        private void ResizeControl()
        {


            this.PointTransform.CenterX = this.ActualWidth / 2;
            this.PointTransform.CenterY = this.ActualHeight / 2;
            this.PointTransform.Rotation = -90;
        }

        private static void OnContentTextChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs eventArgs)
        {
          
        }
        private static void OnContentImageSourceChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs eventArgs)
        {

        }

        private static void OnRotateChange(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs eventArgs)
        {

        }

    }
}
