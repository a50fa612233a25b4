// Stand-in for the Silverlight Toolkit's time formats of TimePicker (System.Windows.Controls): ShortTimeFormat shows
// hours and minutes, LongTimeFormat adds the seconds, both in the current culture. Setting TimePicker.Format
// shows the listed times and the value in that format.
using System.Globalization;

namespace System.Windows.Controls
{
    public interface ITimeFormat
    {
        /// <summary>The .NET format string of the times.</summary>
        string GetTimeDisplayFormat(CultureInfo culture);
    }

    public class ShortTimeFormat : ITimeFormat
    {
        public string GetTimeDisplayFormat(CultureInfo culture)
        {
            return culture.DateTimeFormat.ShortTimePattern;
        }
    }

    public class LongTimeFormat : ITimeFormat
    {
        public string GetTimeDisplayFormat(CultureInfo culture)
        {
            return culture.DateTimeFormat.LongTimePattern;
        }
    }

    public partial class TimePicker
    {
        private ITimeFormat format;

        public ITimeFormat Format
        {
            get { return format; }
            set
            {
                format = value;
                FillItems();
            }
        }

        private string TimePattern
        {
            get { return format == null ? "t" : format.GetTimeDisplayFormat(CultureInfo.CurrentCulture); }
        }
    }
}

namespace System.Windows.Controls
{
    public static class SilverlightMediaElementExtensions
    {
        /// <summary>
        /// Plays the media from the stream, as Silverlight's MediaElement.SetSource does: WPF plays only from a URI, so
        /// the stream is copied to a temporary file that becomes the Source.
        /// </summary>
        public static void SetSource(this MediaElement element, System.IO.Stream stream)
        {
            string path = System.IO.Path.GetTempFileName();
            using (System.IO.FileStream file = System.IO.File.Create(path))
                stream.CopyTo(file);
            element.Source = new Uri(path);
        }
    }
}
