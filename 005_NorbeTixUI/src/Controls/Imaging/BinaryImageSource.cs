using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace NorbeTix.UI.Controls.Imaging
{
	/// <summary>
	/// An image held as the bytes of its file (PNG, JPEG, ...); no bytes give no image.
	/// </summary>
	public class BinaryImageSource : ISilverImageSource
	{
		public BinaryImageSource(byte[] data)
		{
			this.Data = data;
		}

		public byte[] Data { get; private set; }

		public ImageSource Load()
		{
			return Decode(this.Data);
		}

		internal static ImageSource Decode(byte[] data)
		{
			if (data == null || data.Length == 0)
				return null;
			BitmapImage bitmap = new BitmapImage();
			bitmap.BeginInit();
			bitmap.CacheOption = BitmapCacheOption.OnLoad;
			bitmap.StreamSource = new MemoryStream(data);
			bitmap.EndInit();
			return bitmap;
		}
	}
}
