namespace Welnotec.Core.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// The portal's logo in the top bar: shows LogoImageSource, and takes no room while there is none.
    /// </summary>
    public class SilverLogo : ContentControl
    {
        public static readonly DependencyProperty LogoImageSourceProperty =
            DependencyProperty.Register("LogoImageSource", typeof(ImageSource), typeof(SilverLogo), new PropertyMetadata(null, OnLogoImageSourceChanged));

        /// <summary>
        /// Uniform keeps the logo's aspect ratio inside the space it is given.
        /// </summary>
        private readonly Image image = new Image { Stretch = Stretch.Uniform };

        public SilverLogo()
        {
            Content = image;
            // The part starts collapsed because the change callback does not run for the default
            // null value.
            Visibility = Visibility.Collapsed;
        }

        public ImageSource LogoImageSource
        {
            get { return (ImageSource)GetValue(LogoImageSourceProperty); }
            set { SetValue(LogoImageSourceProperty, value); }
        }

        private static void OnLogoImageSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SilverLogo logo = (SilverLogo)d;
            logo.image.Source = (ImageSource)e.NewValue;
            // Any source shows the logo; null collapses it, so the bar gives it no room.
            logo.Visibility = e.NewValue == null ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
