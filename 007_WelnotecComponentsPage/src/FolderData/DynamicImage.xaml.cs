/*
 * Shows one of several configured images, chosen by a folder data value. When the page context
 * carries a folder id, a background callback looks up the element named by DataName. It walks
 * ImageValuePairs in order and keeps the bytes of the first pair whose ValueToMatch equals the
 * element's output value. Those bytes go to the dispatcher, which builds a bitmap for
 * imgSilverPart. The chosen bytes stay in imageContent, so InitializePartLayout can rebuild the
 * image from them later.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Forms;
using NorbeTix.UI.LocalServices;
using DecisionsFramework;
using DecisionsFramework.SL;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using NorbeTix.UI.Core.FormDesignerModel;
using System.Windows.Media.Imaging;
using System.IO;
using ImageTools.IO.Png;


namespace Welnotec.Components.Page.FolderData
{
	public partial class DynamicImage : SilverPart
	{
		private static DecisionsFramework.Log log = new Log("DynamicImage");
		private ImageValuePair[] imageValuePairs;
		private byte[] imageContent;

		[PropertyClassification(0, "Data Name", new string[] { "Data Settings" })]
		[WritableValue]
		public string DataName { get { return dataName; } set { dataName = value; OnPropertyChanged("DataName"); } }
		[WritableValue]
		public ImageValuePair[] ImageValuePairs { get { return imageValuePairs; } set { imageValuePairs = value; OnPropertyChanged("ImageValuePairs"); } }

		string dataName = string.Empty;
		public DynamicImage()
		{

			InitializeComponent();
			this.Title = "DynamicImage";
			this.SilverPartType = SilverPartType.Chromeless;
		}

		public override void InitializePart(PageContext context)
		{
			base.InitializePart(context);
			if (context != null && !String.IsNullOrEmpty(context.FolderId))
			{
				SilverDispatcher.StartSafeThread(() =>
				{
					DataPair dataElement = FolderDataHelper.GetDataElement(context.FolderId, this.DataName);
					// Cleared before matching so an earlier match never carries over when no pair
					// matches this time.
					this.imageContent = null;
					if(dataElement != null && this.imageValuePairs != null)
					{
						foreach(ImageValuePair ivp in this.imageValuePairs)
						{
							// string.Equals(object) is true only for a string with the same
							// characters, so a non-string output value matches no pair; the break
							// makes the first matching pair win when several share a value.
							if(ivp.ValueToMatch != null && ivp.ValueToMatch.Equals(dataElement.OutputValue))
							{
								this.imageContent = ivp.ImageData;
								break;
							}
						}
					}
					// A missing or zero-length byte array leaves the image control untouched.
					if(this.imageContent != null && this.imageContent.Length > 0)
						SilverDispatcher.Send(image => {
							BitmapImage bm = new BitmapImage();
							bm.SetSource(new MemoryStream(image));
							this.imgSilverPart.Source = bm;
						},this.imageContent);
				});
			}
		}

		void InitializePartLayout()
		{
			log.LogDebug(null, "Initializing Image");
			// Cleared first so that, with no content, the control shows nothing rather than an
			// earlier bitmap.
			this.imgSilverPart.Source = null;			
			if (this.imageContent != null && this.imageContent.Length > 0)
			{
				BitmapImage bm = new BitmapImage();
				bm.SetSource(new MemoryStream(this.imageContent));
				this.imgSilverPart.Source = bm;
			}
		}
	}

	/// <summary>
	/// One designer-configured rule that pairs a text value with the image bytes to show when the
	/// folder data equals that value.
	/// </summary>
	[Writable]
	public class ImageValuePair {
		string valueToMatch;
		byte[] imageData;

		[WritableValue]
		public string ValueToMatch { get { return valueToMatch; } set { valueToMatch = value; } }
		[PropertyClassification(1, "Pick Image", new String[] { "Image" })]
		[DecisionsFramework.Design.Properties.Attributes.FileContentPickerEditor(DecisionsFramework.Design.Properties.Attributes.FileType.Image)]
		[WritableValue]
		public byte[] ImageData { get { return imageData; } set { imageData = value; } }
	}
}
