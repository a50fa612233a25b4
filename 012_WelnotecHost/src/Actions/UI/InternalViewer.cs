/*
 * Shows a file's bytes in the viewer's content area, choosing the view from the extension string
 * passed in. Still images become an Image. GIF data is first decoded with ImageTools and
 * re-encoded as PNG before it is loaded into a bitmap. The listed media extensions play in a
 * bordered MediaElement. Any other extension, or any exception while building the view, shows a
 * text message naming the extension instead. When no data is given, the content area is left as it
 * was.
 */
using System;
using System.IO;
using System.Windows.Controls;
using System.Windows;
using System.Linq;
using ImageTools.IO.Gif;
using ImageTools;
using ImageTools.IO.Png;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Welnotec.Host.Actions.UI
{
    public partial class InternalViewer
    {
        /// <summary>
        /// Looked up with an exact Contains match against the extension argument, so "png" matches
        /// but ".png" or "PNG" falls through to the message.
        /// </summary>
        private string[] imageExtensions = new string[] { "jpg", "png", "gif", "bmp", "tiff" };

        /// <summary>
        /// Extensions in this list go to a MediaElement instead of an image decoder.
        /// </summary>
        private string[] videoExtensions = new string[] { "wmv", "mp3", "mp4" };

        public InternalViewer()
        {
            // Required to initialize variables
            InitializeComponent();
        }
        /// <summary>
        /// Takes raw file bytes and an extension without a leading dot, which is the form both
        /// lookup arrays hold; the parameterless constructor above only loads the XAML and places
        /// nothing.
        /// </summary>
        public InternalViewer(byte[] imageData, string extension)
        {
            // Registers the GIF and PNG coders with ImageTools before this constructor does any
            // decoding or encoding.
            ImageTools.IO.Decoders.AddDecoder<GifDecoder>();
            ImageTools.IO.Decoders.AddDecoder<PngDecoder>();
            ImageTools.IO.Encoders.AddEncoder<PngEncoder>();
            InitializeComponent();
            if (imageData != null)
            {
                try
                {
                    // Used by the non-GIF image path and the media path; the GIF path reads
                    // imageData through its own stream.
                    var imageStream = new MemoryStream(imageData);
                    if (imageExtensions.Contains(extension))
                    {
                        //Added support to show .gif
                        if (extension == "gif")
                        {
                            // The GIF is decoded into an ImageTools ExtendedImage and then written
                            // back out as PNG, so that BitmapImage receives PNG data.
                            GifDecoder gifDecoder = new GifDecoder();
                            ExtendedImage theoutImage = new ExtendedImage();
                            using (MemoryStream sourceMemStream = new MemoryStream(imageData))
                            {
                                gifDecoder.Decode(theoutImage, sourceMemStream);
                            }
                            PngEncoder pngEncoder = new PngEncoder();
                            BitmapImage bitmapImage = new BitmapImage();
                            var image = new Image();

                            using (MemoryStream sourceMemStream = new MemoryStream())
                            {
                                pngEncoder.Encode(theoutImage, sourceMemStream);
                                // Encoding leaves the stream positioned after the PNG bytes;
                                // rewinding it lets SetSource read them from the start.
                                sourceMemStream.Position = 0;
                                bitmapImage.SetSource(sourceMemStream);
                            }
                            image.Source = bitmapImage;
                            cntLoad.Content = image;
                        }
                        else
                        {
                            var bitmapImage = new BitmapImage();
                            bitmapImage.SetSource(imageStream);
                            var image = new Image();
                            image.Source = bitmapImage;
                            cntLoad.Content = image;
                        }
                    }
                    else if (videoExtensions.Contains(extension))
                    {
                        Border container = new Border();
                        // The border gives the player a minimum footprint of 400 by 400 and a
                        // 2-pixel black outline.
                        container.MinHeight = 400;
                        container.MinWidth = 400;
                        container.BorderThickness = new Thickness(2);
                        container.BorderBrush = new SolidColorBrush(Colors.Black);

                        MediaElement mediaElem = new MediaElement();
                        // Uniform scales the video to fit the space while keeping its aspect
                        // ratio.
                        mediaElem.Stretch = Stretch.Uniform;
                        mediaElem.SetSource(imageStream);

                        container.Child = mediaElem;
                        cntLoad.Content = container;
                    }
                    else
                    {
                        var textBlock = new TextBlock();
                        textBlock.Text = String.Format("Internal Viewer cannot render the file extension {0}", extension);
                        textBlock.Height = 40;
                        textBlock.HorizontalAlignment = HorizontalAlignment.Stretch;
                        cntLoad.Content = textBlock;
                    }
                }
                catch (Exception)
                {
                    // Any exception from decoding or setting a source, for example corrupt bytes
                    // under a known extension, ends here and shows the same message as an
                    // unsupported extension.
                    var textBlock = new TextBlock();
                    textBlock.Text = String.Format("Internal Viewer cannot render the file extension {0}", extension);
                    textBlock.Height = 40;
                    textBlock.HorizontalAlignment = HorizontalAlignment.Stretch;
                    cntLoad.Content = textBlock;
                }
            }
        }
    }
}
