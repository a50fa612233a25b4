/*
 * An image that starts a flow when clicked with the left mouse button at run time; the picture is
 * decoded from the raw bytes held in Image.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using NorbeTix.UI.Core.FormDesignerModel;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties;

namespace Welnotec.Components
{
	public class SilverStartFlowImageButton : BaseStartFlowButton<Image>
	{
		private byte[] image;

		[WritableValue]
		[PropertyClassification(1, "Image", new[] { "Common Properties" })]
		public byte[] Image
		{
			get { return image; }
			set
			{
				image = value;
				OnPropertyChanged("Image");
			}
		}

		public SilverStartFlowImageButton() : base(new Size(120, 30))
		{
			ComponentName = "Start Flow Image Button";
			TypedContent.Stretch = Stretch.Fill;
			TypedContent.Cursor = Cursors.Hand;
			Loaded += SilverImageButton_Loaded;
		}

		private void SilverImageButton_Loaded(object sender, RoutedEventArgs e)
		{
			// Removing before adding leaves at most one mouse handler even if Loaded fires more
			// than once, and outside the runtime environment none is attached.
			TypedContent.MouseLeftButtonDown -= OnButtonClick;
			if (EnvironmentState == SilverEnvironmentState.Runtime)
				TypedContent.MouseLeftButtonDown += OnButtonClick;
		}

		private void OnButtonClick(object sender, RoutedEventArgs e)
		{
			// Checked again at click time, so a press outside the runtime environment never starts
			// the flow.
			if (EnvironmentState != SilverEnvironmentState.Runtime)
				return;
			StartFlow();
		}

		protected override void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(sender, e);
			if (e.PropertyName == "Image")
			{
				// The bytes are decoded into a BitmapImage through a memory stream; a null value
				// leaves the previous picture shown.
				if (Image != null)
				{
					MemoryStream ms = new MemoryStream(Image);
					BitmapImage bi = new BitmapImage();
					bi.SetSource(ms);
					TypedContent.Source = bi;
				}
			}
		}
	}

}
