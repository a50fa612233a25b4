/*
 * Displays a configured image in a page part and can save that image as a new document in the
 * page's folder. Changes to the Image property, to the ShareImage dependency property and to
 * persisted settings all lead to InitializePartLayout, which sets the image control's source and
 * shows or hides the share button. Settings read from a stream are held in tempImageInfo and
 * applied only in ReadComplete, so the image is assigned once reading is finished. The same
 * ImageInfo is used for print export and element usage reporting, and Configure can replace it
 * with a shared document reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using NorbeTix.UI;
using NorbeTix.UI.Core;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Dialogs;
using DecisionsFramework;
using DecisionsFramework.Design;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Services.Document;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using NorbeTix.UI.Forms;
using DecisionsFramework.ServiceLayer.Utilities.ExtendedDataType;
using DecisionsFramework.Data.DataTypes;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.ServiceLayer;
using NorbeTix.UI.Contexts;
using DecisionsFramework.Design.Page;
using DecisionsFramework.Design.Page.Layouts;
using DecisionsFramework.ServiceLayer.Services.Image;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Actions.Common.Elements;
using NorbeTix.UI.Export;

namespace Welnotec.Components.Page
{
    /// <summary>
    /// SilverPart for viewing an image from a url.
    /// </summary>
    public partial class ImagePart : NorbeTix.UI.Controls.SilverPart, IPrintExport, IElementLinkProvider, IReadComplete, IConfigurableComponent
    {
        private static Log log = new Log("Image");
        /// <summary>
        /// Backing field for Image; Export and Add_Click read it directly instead of going through
        /// the property.
        /// </summary>
        private ImageInfo image;
        /// <summary>
        /// Page context kept from InitializePart; Add_Click needs its folder id and user context,
        /// so sharing does nothing before the part is initialized.
        /// </summary>
        DecisionsFramework.SL.PageContext _context;
        /// <summary>
        /// Initializes a new instance of the <see cref="ImagePart"/> class.
        /// Where you should initialize stuff.
        /// </summary>
        public ImagePart()
        {
            InitializeComponent();
            this.Title = "Image";
            this.SilverPartType = SilverPartType.BaseContent;
        }

        public override void InitializePart(DecisionsFramework.SL.PageContext context)
        {
            base.InitializePart(context);
            _context = context;
            // Every branch calls InitializePartLayout; the designer branch only turns off hit
            // testing first.
            switch (EnvironmentState)
            {
                // Runtime and preview show the image and stay interactive, unlike the designer.
                case SilverEnvironmentState.Preview:
                case SilverEnvironmentState.Runtime:
                    InitializePartLayout();
                    break;
                case SilverEnvironmentState.Design:
                default:
                    //if we are in the designer, set the part to not interact with
                    //so that the designer handles the mouse events.
                    LayoutRoot.IsHitTestVisible = false;
                    InitializePartLayout();
                    break;
            }
        }

        /// <summary>
        /// The DecisionsFramework.Service.Image to be used as the source of the image when the PagePart is being
        /// viewed at runtime
        /// </summary>
        [WritableValue()]
        [PropertyClassification(2, "Image", "Component Settings")]
        public ImageInfo Image
        {
            get { return this.image; }
            set
            {

                this.image = value;
                OnPropertyChanged("Image");
            }
        }

        protected override void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {

            base.OnPropertyChanged(sender, e);

            // A change to Image refreshes the displayed source and the button, then announces
            // ImageHasRawSource, because that derived flag is computed from Image and ShareImage's
            // PropertyHiddenByValue attribute depends on it.
            if (e.PropertyName == "Image")
            {
                InitializePartLayout();

                OnPropertyChanged("ImageHasRawSource");
            }
        }

        [PropertyHidden]
        public bool ImageHasRawSource
        {
            get
            {
                // True only for images embedded as raw bytes; a null Image, or one given by URL,
                // document id or shared document, gives false.
                return this.Image != null && this.Image.ImageType == ImageInfoType.RawData;
            }
            // Assigned values are ignored; the flag is always computed from Image.
            set { }
        }

        /// <summary>
        /// Its visibility in the property editor is tied to the ImageHasRawSource flag.
        /// </summary>
        [PropertyClassification(2, "Share Image", "Image"), PropertyHiddenByValue("ImageHasRawSource", true)]
        [WritableValue()]
        public bool ShareImage
        {
            get { return (bool)GetValue(imageAsDocProperty); }
            set
            {
                SetValue(imageAsDocProperty, value);
                OnPropertyChanged("ShareImage");
            }
        }

        /// <summary>
        /// Registered under the name "ShareImage" with default false; each change of value,
        /// including one made by the setter's SetValue, runs OnShareImageChanged so the share
        /// button follows it.
        /// </summary>
        public static readonly DependencyProperty imageAsDocProperty = DependencyProperty.Register("ShareImage", typeof(bool), typeof(ImagePart), new PropertyMetadata(false, new PropertyChangedCallback(OnShareImageChanged)));
        private static void OnShareImageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ImagePart imagePart = d as ImagePart;

            imagePart.InitializePartLayout();
        }

        /// <summary>
        /// Shows the image and the share button.
        /// </summary>
        private void InitializePartLayout()
        {
            log.LogDebug(null, "Initializing Image");
            ImageExtenders.SetSource(this.imgSilverPart, this.Image);
            // Visibility is assigned only when it differs from what ShareImage requires; for
            // example, ShareImage true with Add collapsed makes it visible, while ShareImage true
            // with Add already visible leaves it alone.
            if (this.ShareImage && Add.Visibility != Visibility.Visible)
                Add.Visibility = Visibility.Visible;
            else if (!this.ShareImage && Add.Visibility != Visibility.Collapsed)
                Add.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Returns null when there is no image, so nothing is exported; otherwise the requested
        /// size is truncated to whole pixels, so a width of 120.7 gives PixelWidth 120, while the
        /// static width keeps 120.7.
        /// </summary>
        public ExportElement Export(PrintExportContext context)
        {
            if (this.image == null)
                return null;
            ExportImage exportImage = new ExportImage();
            exportImage.Image = image;
            exportImage.PixelWidth = (int) this.RequestedWidth;
            exportImage.PixelHeight = (int) this.RequestedHeight;
            exportImage.Width = new ExportDimension(ExportDimensionType.Static, this.RequestedWidth);
            exportImage.Height = new ExportDimension(ExportDimensionType.Static, this.RequestedHeight);
            
            return exportImage;
        }

        public ElementUsageData[] GetElementUsages()
        {
            // Null when no image is set; otherwise the usages come from the ImageInfo itself.
            return Image == null ? null : Image.GetElementUsages();
        }

        //Create new document containing the image's file, show message to user that the document was created.
        private void Add_Click(object sender, RoutedEventArgs e)
        {
            FileData fileData = new FileData();
            // Only raw-data images carry bytes here; for URL, document id or shared images the
            // file contents stay null.
            if (image != null && image.ImageType == ImageInfoType.RawData)
                fileData.Contents = image.RawData;
            else
                fileData.Contents = null;

            // The component name serves as both the file name and the document title.
            fileData.FileName = this.ComponentName;
            TitleDescriptionAndFile data = new TitleDescriptionAndFile();
            data.Title = this.ComponentName;
            data.File = fileData;

            // The upload runs only with a context and a folder id that is not empty; it runs off
            // the UI thread, and Bind is sent back to the dispatcher because it changes controls.
            if (_context != null && _context.FolderId != "")
                SilverDispatcher.StartThread(() =>
                {
                    SilverServices.DocumentService.AddDocument(_context.UserContext, _context.FolderId, data);
                    SilverDispatcher.Send(() => Bind());
                });
        }

        private void Bind()
        {
            lbl_Message.Text = "Document added successfully";
            lbl_Message.Visibility = Visibility.Visible;
            // The message is hidden again on the timer's first tick.
            SetTimeout(3000); //3 seconds
        }

        private void SetTimeout(int milliseconds)
        {
            // Each call creates its own timer, so repeated shares start independent timers that
            // each stop themselves.
            System.Windows.Threading.DispatcherTimer timeout = new System.Windows.Threading.DispatcherTimer();
            // The arguments are days, hours, minutes, seconds and milliseconds, so 3000 gives
            // three seconds.
            timeout.Interval = new TimeSpan(0, 0, 0, 0, milliseconds);
            timeout.Tick += _onTimeout;
            timeout.Start();
        }
        private void _onTimeout(object sender, EventArgs arg)
        {
            lbl_Message.Visibility = Visibility.Collapsed;
            // The sender is the timer that ticked; stopping it and removing the handler makes the
            // callback fire once.
            System.Windows.Threading.DispatcherTimer timeout = (System.Windows.Threading.DispatcherTimer)sender;
            timeout.Stop();
            timeout.Tick -= _onTimeout;
        }

        public override void Read(ReadStream stream)
        {
            base.Read(stream);
            // Settings stored as an ImageSource selector plus a separate key for each source are
            // turned into an ImageInfo; a source other than the three handled leaves an ImageInfo
            // with only default fields.
            if (stream.ContainsValue("ImageSource"))
            {
                // Held in tempImageInfo instead of being assigned to Image, so the change
                // notification and layout refresh wait until ReadComplete.
                tempImageInfo = new ImageInfo();
                ImageSource src = stream.GetValue<ImageSource>("ImageSource");
                if (src == ImageSource.Image)
                {
                    tempImageInfo.ImageType = ImageInfoType.RawData;
                    // A missing content key yields null bytes instead of failing.
                    tempImageInfo.RawData = stream.GetValue("ImageContent", (byte[])null);
                }
                else if (src == ImageSource.ImageDocument)
                {
                    tempImageInfo.ImageType = ImageInfoType.DocumentId;
                    tempImageInfo.DocumentId = stream.GetValue("ImageDocument", (string)null);
                }
                else if (src == ImageSource.Url)
                {
                    tempImageInfo.ImageType = ImageInfoType.Url;
                    tempImageInfo.ImageUrl = stream.GetValue("ImageUrl", (string)null);
                }
            }
        }
        /// <summary>
        /// Pending image between Read and ReadComplete; null when the stream had no ImageSource
        /// value.
        /// </summary>
        ImageInfo tempImageInfo = null;
        public void ReadComplete()
        {
            // Assigning Image refreshes the layout through the change notification, and clearing
            // the pending value stops a later ReadComplete from applying it again; without a
            // pending value, the existing Image is pushed to the control directly.
            if (tempImageInfo != null)
            {
                this.Image = tempImageInfo;
                tempImageInfo = null;
            }
            else
                ImageExtenders.SetSource(this.imgSilverPart, this.Image);
        }

        #region IConfigurableComponent Members

        public void Configure(ISilverContext context, Dictionary<string, object> data)
        {
            // Only a "sharedImageId" entry is used, and its value is cast to string; other keys
            // are ignored and leave Image unchanged.
            if (data.ContainsKey("sharedImageId"))
            {
                Image = new ImageInfo() { ImageType = ImageInfoType.SharedDocument, ImageId = (string)data["sharedImageId"] };
            }
        }

        #endregion
    }
}
