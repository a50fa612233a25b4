using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace NorbeTix.UI.Controls.Imaging
{
	/// <summary>
	/// Where an image is loaded from.
	/// </summary>
	public interface ISilverImageSource
	{
		ImageSource Load();
	}

	/// <summary>
	/// An image at a URL (absolute, or relative to the application).
	/// </summary>
	public class UrlImageSource : ISilverImageSource
	{
		public UrlImageSource(string url)
		{
			this.Url = url;
		}

		public string Url { get; private set; }

		public ImageSource Load()
		{
			if (string.IsNullOrWhiteSpace(this.Url))
				return null;
			return new BitmapImage(new Uri(this.Url, UriKind.RelativeOrAbsolute));
		}
	}

	/// <summary>
	/// Shows an image loaded from an image source, stretched as ImageStretch says; a source that
	/// fails to load leaves the image empty.
	/// </summary>
	public class SilverImage : ContentControl
	{
		private readonly Image image = new Image();

		public SilverImage()
		{
			this.Content = this.image;
			this.HorizontalContentAlignment = HorizontalAlignment.Stretch;
			this.VerticalContentAlignment = VerticalAlignment.Stretch;
		}

		public static readonly DependencyProperty StretchProperty = DependencyProperty.Register("Stretch", typeof(Stretch), typeof(SilverImage),
			new PropertyMetadata(Stretch.Uniform, (d, e) => ((SilverImage)d).image.Stretch = (Stretch)e.NewValue));

		public Stretch Stretch
		{
			get { return (Stretch)GetValue(StretchProperty); }
			set { SetValue(StretchProperty, value); }
		}

		public Stretch ImageStretch
		{
			get { return this.Stretch; }
			set { this.Stretch = value; }
		}

		public ImageSource Source
		{
			get { return this.image.Source; }
		}

		public void LoadImage(ISilverImageSource source)
		{
			try
			{
				this.image.Source = source == null ? null : source.Load();
			}
			catch (Exception)
			{
				this.image.Source = null;
			}
		}
	}
}
