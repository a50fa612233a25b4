// Stand-in for Silverlight's webcam API in System.Windows.Media (CaptureDeviceConfiguration, CaptureSource,
// VideoCaptureDevice, VideoBrush, CaptureImageCompletedEventArgs), which WPF lacks. No capture device is reached
// from here: the list of devices is empty and access is never granted, so callers take their no-camera path.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;

namespace System.Windows.Media
{
    public class VideoCaptureDevice
    {
        public string FriendlyName { get; set; }
    }

    public static class CaptureDeviceConfiguration
    {
        public static VideoCaptureDevice GetDefaultVideoCaptureDevice()
        {
            return null;
        }

        public static ReadOnlyCollection<VideoCaptureDevice> GetAvailableVideoCaptureDevices()
        {
            return new ReadOnlyCollection<VideoCaptureDevice>(new List<VideoCaptureDevice>());
        }

        public static bool RequestDeviceAccess()
        {
            return false;
        }
    }

    public class CaptureImageCompletedEventArgs : EventArgs
    {
        public CaptureImageCompletedEventArgs(WriteableBitmap result)
        {
            Result = result;
        }

        public WriteableBitmap Result { get; private set; }
    }

    public class CaptureSource
    {
        public VideoCaptureDevice VideoCaptureDevice { get; set; }

        public event EventHandler<CaptureImageCompletedEventArgs> CaptureImageCompleted;

        public event EventHandler<ExceptionRoutedEventArgs> CaptureFailed;

        /// <summary>Starting needs a device the user granted access to.</summary>
        public void Start()
        {
            if (VideoCaptureDevice == null || !CaptureDeviceConfiguration.RequestDeviceAccess())
                throw new InvalidOperationException("No video capture device is available or access to it was not granted.");
        }

        public void Stop()
        {
        }

        public void CaptureImageAsync()
        {
            Start();
        }
    }

    /// <summary>Paints the video of a capture source; with no device it paints nothing.</summary>
    public sealed class VideoBrush
    {
        private CaptureSource source;

        public void SetSource(CaptureSource source)
        {
            this.source = source;
        }

        public static implicit operator Brush(VideoBrush brush)
        {
            return Brushes.Transparent;
        }
    }
}
