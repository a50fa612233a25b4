using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using DecisionsFramework.ServiceLayer.Services.Image;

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
            ((BindableImage)d).ShowImage(e.NewValue as ImageInfo);
        }

        private void ShowImage(ImageInfo info)
        {
            image.Source = null;
            if (info == null)
                return;

            if (info.RawData != null && info.RawData.Length > 0)
            {
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.StreamSource = new MemoryStream(info.RawData);
                bitmap.EndInit();
                image.Source = bitmap;
            }
            else if (!string.IsNullOrEmpty(info.ImageUrl))
            {
                image.Source = new BitmapImage(new Uri(info.ImageUrl, UriKind.RelativeOrAbsolute));
            }
        }
    }
}
