using System.Windows;
using System.Windows.Controls;
using DecisionsFramework.ServiceLayer.Services.Image;
using NorbeTix.UI;

namespace Welnotec.Components.Page.ServiceCatalog
{
    /// <summary>
    /// Shows the picture of a bound ImageInfo: its raw bytes when it carries them, else the image
    /// at its URL. An ImageInfo with neither shows nothing.
    /// </summary>
    public class BindableImage : ContentControl
    {
        public static readonly DependencyProperty ImageInfoProperty =
            DependencyProperty.Register("ImageInfo", typeof(ImageInfo), typeof(BindableImage), new PropertyMetadata(null, OnImageInfoChanged));

        private readonly Image image = new Image();

        public BindableImage()
        {
            Content = image;
        }

        public ImageInfo ImageInfo
        {
            get { return (ImageInfo)GetValue(ImageInfoProperty); }
            set { SetValue(ImageInfoProperty, value); }
        }

        private static void OnImageInfoChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((BindableImage)d).image.SetSource(e.NewValue as ImageInfo);
        }
    }
}
