// Stands in for the ImageTools for Silverlight library's image classes (ImageTools.ImageBase, ExtendedImage) and its
// conversions to and from WPF bitmaps. Pixels are kept as 32-bit BGRA bytes, row by row.
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ImageTools
{
    /// <summary>
    /// Pixels in this stub are BGRA. ImageTools keeps each pixel in red, green, blue, alpha order,
    /// so code that indexes the channels reads them differently here.
    /// </summary>
    public class ImageBase
    {
        public int PixelWidth { get; private set; }

        public int PixelHeight { get; private set; }

        public byte[] Pixels { get; private set; }

        public bool IsFilled
        {
            get { return Pixels != null; }
        }

        public void SetPixels(int width, int height, byte[] pixels)
        {
            if (pixels == null)
                throw new ArgumentNullException("pixels");
            if (pixels.Length != width * height * 4)
                throw new ArgumentException("The pixel array does not match the size.", "pixels");
            PixelWidth = width;
            PixelHeight = height;
            Pixels = pixels;
        }
    }

    public class ExtendedImage : ImageBase
    {
    }

    public static class ImageExtensions
    {
        /// <summary>The image as a WPF bitmap; null for an image that holds no pixels.</summary>
        public static WriteableBitmap ToBitmap(this ImageBase image)
        {
            if (image == null || !image.IsFilled)
                return null;
            WriteableBitmap bitmap = new WriteableBitmap(image.PixelWidth, image.PixelHeight, 96, 96, PixelFormats.Bgra32, null);
            bitmap.WritePixels(new System.Windows.Int32Rect(0, 0, image.PixelWidth, image.PixelHeight), image.Pixels, image.PixelWidth * 4, 0);
            return bitmap;
        }

        public static ExtendedImage ToImage(this BitmapSource bitmap)
        {
            ExtendedImage image = new ExtendedImage();
            Fill(image, bitmap);
            return image;
        }

        internal static void Fill(ImageBase image, BitmapSource bitmap)
        {
            BitmapSource bgra = bitmap.Format == PixelFormats.Bgra32 ? bitmap : new FormatConvertedBitmap(bitmap, PixelFormats.Bgra32, null, 0);
            byte[] pixels = new byte[bgra.PixelWidth * bgra.PixelHeight * 4];
            bgra.CopyPixels(pixels, bgra.PixelWidth * 4, 0);
            image.SetPixels(bgra.PixelWidth, bgra.PixelHeight, pixels);
        }

        internal static BitmapSource ToBitmapSource(ImageBase image)
        {
            return BitmapSource.Create(image.PixelWidth, image.PixelHeight, 96, 96, PixelFormats.Bgra32, null, image.Pixels, image.PixelWidth * 4);
        }
    }
}
