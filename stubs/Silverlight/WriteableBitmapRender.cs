// Stand-in for Silverlight's WriteableBitmap.Render(UIElement, Transform) and Invalidate(): WPF's WriteableBitmap has
// neither. Render draws the element (through the transform) over the bitmap's current pixels; Invalidate marks the
// whole bitmap changed so it is shown again.
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace System.Windows.Media.Imaging
{
    public static class WriteableBitmapRenderExtensions
    {
        extension(WriteableBitmap bitmap)
        {
            public void Render(UIElement element, Transform transform)
            {
                if (element == null) return;
                int width = bitmap.PixelWidth, height = bitmap.PixelHeight;
                if (width <= 0 || height <= 0) return;

                DrawingVisual visual = new DrawingVisual();
                using (DrawingContext dc = visual.RenderOpen())
                {
                    dc.DrawImage(bitmap, new Rect(0, 0, width, height));
                    if (transform != null) dc.PushTransform(transform);
                    Size size = element.RenderSize;
                    dc.DrawRectangle(new VisualBrush(element) { Stretch = Stretch.None, AlignmentX = AlignmentX.Left, AlignmentY = AlignmentY.Top }, null, new Rect(0, 0, size.Width, size.Height));
                    if (transform != null) dc.Pop();
                }

                RenderTargetBitmap target = new RenderTargetBitmap(width, height, bitmap.DpiX, bitmap.DpiY, PixelFormats.Pbgra32);
                target.Render(visual);
                FormatConvertedBitmap converted = new FormatConvertedBitmap(target, bitmap.Format, bitmap.Palette, 0);
                int stride = (width * bitmap.Format.BitsPerPixel + 7) / 8;
                byte[] pixels = new byte[stride * height];
                converted.CopyPixels(pixels, stride, 0);
                bitmap.WritePixels(new Int32Rect(0, 0, width, height), pixels, stride, 0);
            }

            public void Invalidate()
            {
                bitmap.Lock();
                bitmap.AddDirtyRect(new Int32Rect(0, 0, bitmap.PixelWidth, bitmap.PixelHeight));
                bitmap.Unlock();
            }
        }
    }
}
