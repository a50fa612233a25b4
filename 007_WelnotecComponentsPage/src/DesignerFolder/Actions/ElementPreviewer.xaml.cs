/*
 * Child window that shows the stored preview image of one element registration. Once loaded,
 * Initialize moves itself onto a worker thread, fetches PNG bytes from the configuration storage
 * service, decodes them there and sends only the bitmap conversion and assignment back to the UI
 * thread. Any failure is shown in an error popup.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using DecisionsFramework.SL;
using ImageTools.IO.Png;
using ImageTools;

namespace Welnotec.Components.Page.DesignerFolder.Actions
{
    /// <summary>
    /// Loads the preview image of the given element registration id and displays it.
    /// </summary>
    public partial class ElementPreviewer : SilverChildWindow, IPersistPopupSize
    {
        private string elementRegistrationId;


        #region Assemble
        public ElementPreviewer(string elementRegistrationId)
        {
            // Whitespace ids are rejected too, before InitializeComponent runs.
            if( string.IsNullOrWhiteSpace(elementRegistrationId) )
                throw new ArgumentNullException("elementRegistrationId");
            
            this.elementRegistrationId = elementRegistrationId;

            InitializeComponent();

            this.DefaultWindowSize = new Size(800, 600);

            this.Loaded += OnLoaded;

        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Initialize();
        }

        private void Initialize()
        {
            // Called from Loaded on the UI thread, this restarts the same method on a worker
            // thread so the service call does not block the UI.
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread(Initialize);
                return;
            }

            //execute on worker thread
            try
            {
                ConfigurationStorageServiceClient service = new ConfigurationStorageServiceClient();

                byte[] image = service.GetPreviewImage(SilverServices.Context, this.elementRegistrationId);

                // A null or empty image leaves the preview blank without an error.
                if (image != null && image.Length > 0)
                {
                    //dispatch back to UI Thread
                    SilverDispatcher.Send<ExtendedImage>((x) => this.preview.Source = x.ToBitmap()
                            , BuildPreviewImageObject(image));
                }
            }
            catch (Exception exception)
            {
                SilverErrorPopup.ShowExeption("Error loading preview image", exception);
            }

        }


        /// <summary>
        /// Decodes the bytes as PNG into an ExtendedImage; the stream is read-only and disposed
        /// once decoding finishes.
        /// </summary>
        private ExtendedImage BuildPreviewImageObject(byte[] image)
        {
            PngDecoder decoder = new PngDecoder();
            ExtendedImage img = new ExtendedImage();

            using (MemoryStream stream = new MemoryStream(image, false))
            {
                decoder.Decode(img, stream);
            }

            return img;
        }

        #endregion

        /// <summary>
        /// Fixed id returned for IPersistPopupSize, the same for every previewer instance.
        /// </summary>
        public string WindowId
        {
            get { return "Designer.Element.Preview"; }
        }
    }
}
