/*
 * Shows the portal logo in an Image inside a fixed 80 by 55 default frame. Initialize triggers the
 * load. The logo bytes are fetched away from the UI thread, then shown as a bitmap. When the data
 * is missing, too short, or starts with one of the two rejected signatures, the themed "LogoImage"
 * key is used instead. The component consumes no form data and reports no design-time issues.
 */
using System.IO;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using NorbeTix.UI.Core;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Themes;
using DecisionsFramework;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Properties;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Welnotec.Components
{
	/// <summary>
	/// Displays the current logo image in the system
	/// </summary>
	[SilverComponent("Current Logo")]
	public sealed class CurrentLogoSilverImage : ContentBase<Image>, ISilverFormDataConsumer
	{

		private string cssClass;
		[WritableValue]
		[PropertyClassification(-5, "Css Class", new string[] { "View" })]
		[SelectStringEditor("CssClassList")]
		public string CssClass
		{
			get
			{
				return cssClass;
			}
			set
			{
				cssClass = value;
				OnPropertyChanged("CssClass");
			}
		}

		
		public CurrentLogoSilverImage()
			: base(new Size(80, 55))
		{
		}

		public override void Initialize()
		{
			base.Initialize();
			SetImage();
		}

		private void SetImage()
		{
			// When called on the UI thread, this method restarts itself through StartSafeThread,
			// so the service call in the else branch does not run on the UI thread.
			if (DecisionsFramework.SL.SilverDispatcher.IsOnUIThread)
			{
				DecisionsFramework.SL.SilverDispatcher.StartSafeThread(SetImage);
			}
			else
			{
				var image = LocalServicesHelper.PortalSettingsService.GetLogo();
				// All three conditions must hold to use the bytes. An array shorter than 3 bytes,
				// or one beginning with the GIF signature or with 0x42 0x4d, falls through to the
				// themed image.
				if (image != null && image.Length >= 3 &&
					(image[0] != 0x47 || image[1] != 0x49 || image[2] != 0x46) &&
					(image[0] != 0x42 || image[1] != 0x4d)) //GIF bytes = 0x474946
				{
					// Hands the bytes to the byte[] overload through the dispatcher, because that
					// overload touches the Image control.
					DecisionsFramework.SL.SilverDispatcher.Send<byte[]>(SetImage, image);
				}
				else
				{
					DecisionsFramework.SL.SilverDispatcher.Send(() =>
					{
						ThemeManager.SetImageKey(this.TypedContent, "LogoImage");
					});
				}
			}
		}

		private void SetImage(byte[] image)
		{
			BitmapImage bitmapImage = new BitmapImage();
			bitmapImage.SetSource(new MemoryStream(image));

			TypedContent.Source = bitmapImage;
			// Caps the rendered size at the requested size, so a large logo cannot grow the
			// component past its designed frame.
			base.MaxHeight = RequestedHeight;
			base.MaxWidth = RequestedWidth;
		}

		
		private void UpdateTypedContent()
		{
			TypedContent.Source = null;
		}
		/// <summary>
		/// Returning null declares that this component asks the flow for no inputs, which matches
		/// the empty ConsumeData.
		/// </summary>
		public DataDescription[] InputData
		{
			get
			{
				return null;
			}
		}

		public void ConsumeData(IDictionary<string, object> data)
		{
		}

		public override DecisionsFramework.ValidationIssue[] GetValidationIssues()
		{
			List<ValidationIssue> result = new List<ValidationIssue>();




			// Returns an empty array rather than null, so the designer always receives a valid
			// list.
			return result.ToArray();


		}



	}
}
