/*
 * Previews the default video capture device in a rectangle and grabs one still frame from it on
 * demand. SetupCapture must run first: it creates the shared CaptureSource, paints its live feed
 * into rectangle1 and starts it if the user grants device access, otherwise it shows the
 * force-start button in place of freeze. Freezing, directly or through force start, asks for
 * access again, starts the source and requests one frame asynchronously. The completion handler
 * stores the frame in CapturedImage, stops the feed, marks capture as complete and calls
 * DoOnFreeze, and Save closes the hosting SilverWindow only once that flag is set.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using NorbeTix.UI.Controls.Layers;

namespace Welnotec.Components
{
	public partial class CaptureImage : UserControl
	{
		/// <summary>
		/// Signature of the callback run, with no arguments, after a frame has been captured.
		/// </summary>
		public delegate void OnFreeze();

		/// <summary>
		/// Shared by SetupCapture, the button handlers and Start, and null until SetupCapture runs,
		/// so Start needs SetupCapture to have been called first.
		/// </summary>
		private CaptureSource source;
		private WriteableBitmap capimage;

		public OnFreeze DoOnFreeze;
		public WriteableBitmap CapturedImage
		{
			get
			{
				return capimage;
			}
			set
			{
				capimage = value;
			}
		}

		public SilverWindow SilverWindow { get; set; }

		/// <summary>
		/// Reset by SetupCapture and set when a frame arrives or capture fails; the save button
		/// checks it before closing the window.
		/// </summary>
		private bool hasCaptureBeenCompleted = false;
		ImageBrush ib = new ImageBrush();
		public CaptureImage()
		{
			InitializeComponent();
		}

		public void SetupCapture()
		{
			hasCaptureBeenCompleted = false;
			source = new CaptureSource();
			VideoCaptureDevice device = CaptureDeviceConfiguration.GetDefaultVideoCaptureDevice();
			source.VideoCaptureDevice = device;
			VideoBrush vb = new VideoBrush();
			vb.SetSource(source);
			rectangle1.Fill = vb;
			// The brush is wired before access is asked for, so the preview appears as soon as the
			// source starts; on refusal the user retries through the force-start button.
			if (CaptureDeviceConfiguration.RequestDeviceAccess())
			{
				btnForceStart.Visibility = Visibility.Collapsed;
				source.Start();
			}
			else
			{
				btnForceStart.Visibility = Visibility.Visible;
				btnFreeze.Visibility = Visibility.Collapsed;
			}
		}

		void btnSave_Click(object sender, RoutedEventArgs e)
		{
			if (hasCaptureBeenCompleted)
			{
				SilverWindow.Close();
			}
			else
			{
				MessageBox.Show("Image Capture still in progress");
			}
		}

		public void HideSave()
		{
			btnSave.Visibility = Visibility.Collapsed;
		}

		void btnFreeze_Click(object sender, RoutedEventArgs e)
		{
			// Nothing happens when SetupCapture has not yet created a source.
			if (source == null)
			{
			}
			else if (CaptureDeviceConfiguration.RequestDeviceAccess())
			{
				source.Start();
				source.CaptureImageCompleted += new EventHandler<CaptureImageCompletedEventArgs>(source_CaptureImageCompleted);
				source.CaptureFailed += SourceOnCaptureFailed;
				source.CaptureImageAsync();
			}
		}

		private void SourceOnCaptureFailed(object sender, ExceptionRoutedEventArgs exceptionRoutedEventArgs)
		{
			// A failed capture also counts as completed, so save can close the window while
			// CapturedImage keeps its earlier value.
			hasCaptureBeenCompleted = true;
		}

		void source_CaptureImageCompleted(object sender, CaptureImageCompletedEventArgs e)
		{
			ib.ImageSource = e.Result;
			CapturedImage = e.Result;
			// The feed is stopped once a still frame is taken, and DoOnFreeze runs only if a
			// callback was assigned.
			source.Stop();
			hasCaptureBeenCompleted = true;
			if (DoOnFreeze != null)
			{
				DoOnFreeze();
			}
		}

		public bool SupportImageCapture()
		{
			var availableVideoCaptureDevices = CaptureDeviceConfiguration.GetAvailableVideoCaptureDevices();
			// True when at least one video device is listed; a null list counts as none.
			return (availableVideoCaptureDevices != null && availableVideoCaptureDevices.Count > 0);
		}

		internal void Start()
		{
			source.Start();
		}

		private void btnForceStart_Click(object sender, RoutedEventArgs e)
		{
			if (CaptureDeviceConfiguration.RequestDeviceAccess())
			{
				source.Start();
				// Once access is granted, the freeze handler is reused, and it starts the source
				// and requests a frame.
				btnFreeze_Click(sender, e);
			}
			else
			{

			}
		}


	}

}
