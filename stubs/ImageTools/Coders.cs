// Stands in for the ImageTools for Silverlight library's coders (ImageTools.IO: decoders and encoders and their
// registries, ImageTools.IO.Png, ImageTools.IO.Gif). The work is done by WPF's own PNG and GIF codecs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Imaging;

namespace ImageTools.IO
{
    public interface IImageDecoder
    {
        void Decode(ExtendedImage image, Stream stream);
    }

    public interface IImageEncoder
    {
        void Encode(ImageBase image, Stream stream);
    }

    public static class Decoders
    {
        private static readonly List<Type> types = new List<Type>();

        public static void AddDecoder<TDecoder>() where TDecoder : IImageDecoder, new()
        {
            if (!types.Contains(typeof(TDecoder)))
                types.Add(typeof(TDecoder));
        }

        public static IList<IImageDecoder> GetAvailableDecoders()
        {
            List<IImageDecoder> decoders = new List<IImageDecoder>();
            foreach (Type type in types)
                decoders.Add((IImageDecoder)Activator.CreateInstance(type));
            return decoders;
        }
    }

    public static class Encoders
    {
        private static readonly List<Type> types = new List<Type>();

        public static void AddEncoder<TEncoder>() where TEncoder : IImageEncoder, new()
        {
            if (!types.Contains(typeof(TEncoder)))
                types.Add(typeof(TEncoder));
        }

        public static IList<IImageEncoder> GetAvailableEncoders()
        {
            List<IImageEncoder> encoders = new List<IImageEncoder>();
            foreach (Type type in types)
                encoders.Add((IImageEncoder)Activator.CreateInstance(type));
            return encoders;
        }
    }

    internal static class Codec
    {
        public static void Decode(BitmapDecoder decoder, ExtendedImage image)
        {
            if (image == null)
                throw new ArgumentNullException("image");
            // Only the first frame is read, so an animated GIF comes out as a still image in this
            // stub, unlike ImageTools, whose ExtendedImage also keeps the later frames for
            // animation.
            ImageExtensions.Fill(image, decoder.Frames[0]);
        }

        public static void Encode(BitmapEncoder encoder, ImageBase image, Stream stream)
        {
            if (image == null || !image.IsFilled)
                throw new ArgumentException("The image holds no pixels.", "image");
            encoder.Frames.Add(BitmapFrame.Create(ImageExtensions.ToBitmapSource(image)));
            encoder.Save(stream);
        }
    }
}

namespace ImageTools.IO.Png
{
    public class PngDecoder : IImageDecoder
    {
        public void Decode(ExtendedImage image, Stream stream)
        {
            Codec.Decode(new PngBitmapDecoder(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad), image);
        }
    }

    public class PngEncoder : IImageEncoder
    {
        public void Encode(ImageBase image, Stream stream)
        {
            Codec.Encode(new PngBitmapEncoder(), image, stream);
        }
    }
}

namespace ImageTools.IO.Gif
{
    public class GifDecoder : IImageDecoder
    {
        public void Decode(ExtendedImage image, Stream stream)
        {
            Codec.Decode(new GifBitmapDecoder(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad), image);
        }
    }
}
