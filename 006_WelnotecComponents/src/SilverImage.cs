/*
 * Displays an image on a form, taken either from a fixed image chosen in the designer or from
 * bytes supplied at runtime under a data name. The StaticImage flag picks the mode. Turning it on
 * clears DataName, and turning it off clears the shown image and the stored ImageInfo. In data
 * mode InputData declares one input and ConsumeData decodes it. Loading runs Read, which stages a
 * legacy raw byte image, then ReadComplete, which applies it. Property notifications pass through
 * the OnPropertyChanged override, which refreshes the shown source and, when SizeToImage is on
 * outside the designer, resizes the component to the bitmap's pixel size.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using NorbeTix.UI;
using NorbeTix.UI.Core;
using NorbeTix.UI.Core.FormDesignerModel;
using DecisionsFramework;
using DecisionsFramework.Design.Flow.Mapping;
using System.Collections.Generic;
using DecisionsFramework.ServiceLayer.Services.Image;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design;
using NorbeTix.UI.Contexts;

namespace Welnotec.Components
{
    [SilverComponent("Image")]
    public sealed class SilverImage : ContentBase<Image>, ISilverFormDataConsumer, IDataConsumer, IElementLinkProvider, IReadComplete, IConfigurableComponent
    {
        /// <summary>
        /// Backing field for StaticImage. True means the image comes from ImageInfo; false means it
        /// comes from runtime data named by DataName.
        /// </summary>
        bool staticImage;

        /// <summary>
        /// Starts the component at a default requested size of 80 by 55.
        /// </summary>
        public SilverImage()
            : base(new Size(80, 55))
        {
        }
        
        [PropertyHidden]
        public override int TabOrder { get; set; }

        [WritableValue]
        [PropertyClassification(20, "Static Image", new[] { "Common Properties" })]
        public bool StaticImage
        {
            get
            {
                return staticImage;
            }
            set
            {
                staticImage = value;
                // Raising the notification is what runs UpdateTypedContent through the
                // OnPropertyChanged override. Assigning the field alone would leave the other
                // mode's values in place.
                OnPropertyChanged("StaticImage");
            }
        }

        /// <summary>
        /// Visibility in the property grid is tied to the StaticImage value.
        /// </summary>
        [WritableValue]
        [PropertyClassification(22, "Data Name", new[] { "Common Properties" })]
        [PropertyHiddenByValue("StaticImage", true, true)]
        public override string DataName
        {
            get
            {
                return dataName;
            }
            set
            {
                dataName = value;
                OnPropertyChanged("DataName");
            }
        }

        [WritableValue]
        [PropertyClassification(21, "Image", new[] { "Common Properties" })]
        [PropertyHiddenByValue("StaticImage", true, false)]
        public ImageInfo ImageInfo
        {
            get
            {
                // Falls back to the legacy image that Read staged, so validation and usage queries
                // still see an image between Read and ReadComplete.
                return imageInfo ?? tempImageInfo;
            }
            set
            {
                imageInfo = value;
                OnPropertyChanged("ImageInfo");
            }
        }

        [PropertyClassification(1, "Size To Image", new[] { "View" })]
        [WritableValue]
        public bool SizeToImage
        {
            get
            {
                return sizeToImage;
            }
            set
            {
                // Skips the notification, and with it a resize, when the value is unchanged.
                if (sizeToImage == value) return;

                sizeToImage = value;
                OnPropertyChanged("SizeToImage");
            }
        }

        [WritableValue]
        [PropertyClassification(10, "Show No Icon When Image Missing", new[] { "Common Properties" })]
        public bool ShowNoIconWhenImageMissing
        {
            get
            {
                return showNoIconWhenImageMissing;
            }
            set
            {
                if (showNoIconWhenImageMissing == value) return;

                showNoIconWhenImageMissing = value;
                OnPropertyChanged("ShowNoIconWhenImageMissing");
            }
        }

        [WritableValue]
        [PropertyClassification(-5, "Css Class", new[] { "View" })]
        [SelectStringEditor("CssClassList", DecisionsFramework.Design.Properties.SelectStringEditorType.Dictionary, true)]
        public string CssClass
        {
            get
            {
                return cssClass;
            }
            set
            {
                cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }

        /// <summary>
        /// Holds an image recovered from the legacy "Image" byte value between Read and
        /// ReadComplete. It is null when there is none or after ReadComplete has applied it.
        /// </summary>
        ImageInfo tempImageInfo = null;

        // This is so we can be backwards compatible to version 1.0 of this control
        // which stored the image data as raw bytes. While we technically don't need to.
        public override void Read(DecisionsFramework.Design.ConfigurationStorage.ReadStream stream)
        {
            // The base read runs first so the named properties are restored before the legacy
            // value is checked.
            base.Read(stream);

            if (stream.ContainsValue("Image"))
            {
                var image = stream.GetValue<byte[]>("Image");
                // A null or empty array stages nothing, so ReadComplete falls back to showing the
                // stored ImageInfo.
                if (image != null && image.Length > 0)
                {
                    tempImageInfo = new ImageInfo()
                    {
                        ImageType = ImageInfoType.RawData,
                        RawData = image
                    };
                }
            }
        }

        public ElementUsageData[] GetElementUsages()
        {
            // Returns null rather than an empty array when no image is set.
            return ImageInfo == null ? null : ImageInfo.GetElementUsages()  ;
        }
		
		[PropertyHidden]
        private bool InvalidImage 
		{ 
			get; set; 
		}

        protected override void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);
            if (e.PropertyName == "StaticImage")
            {
                // A mode switch clears the state belonging to the other mode.
                UpdateTypedContent();
            }
            else if (e.PropertyName == "ImageInfo")
            {
                // Pushes the new image into the Image control, then resizes, because a new source
                // can have different pixel dimensions.
                TypedContent.SetSource(ImageInfo);
                UpdateImageSize();
            }
            else if(e.PropertyName == "SizeToImage")
                UpdateImageSize();
        }

        public override void Initialize()
        {
            base.Initialize();

            UpdateImageSize();
        }

        /// <summary>
        /// Copies the bitmap's pixel size into the requested size only outside design mode, with
        /// SizeToImage on and a BitmapSource shown. For example, a 200 by 100 pixel image makes the
        /// component request 200 by 100 instead of 80 by 55. Any other kind of source leaves the
        /// size unchanged.
        /// </summary>
        private void UpdateImageSize()
        {
            if (!IsInDesignMode && SizeToImage && TypedContent.Source is BitmapSource)
            {
                BitmapSource image = (BitmapSource)TypedContent.Source;
                RequestedWidth = image.PixelWidth;
                RequestedHeight = image.PixelHeight;
            }
        }

        private void UpdateTypedContent()
        {
            if (StaticImage)
            {
                // Goes through the property so a DataName notification is raised; static images
                // take no input.
                DataName = string.Empty;
            }
            else
            {
                TypedContent.Source = null;
                // Assigns the field directly, so no ImageInfo notification fires and the source is
                // not set again. The ImageInfo getter can still return a pending tempImageInfo.
                imageInfo = null;
            }
        }

        public override ValidationIssue[] GetValidationIssues()
        {
            var issues = new List<ValidationIssue>();

            issues.AddRange(base.GetValidationIssues());

            // In data mode an empty or null data name is fatal.
            if (string.IsNullOrEmpty(DataName) && !StaticImage)
            {
                issues.Add(new ValidationIssue(DataName, "Data Name cannot be empty", issueType: BreakLevel.Fatal, propertyName: "DataName"));
            }

            if (StaticImage)
            {
                if (ImageInfo == null)
                {
                    issues.Add(new ValidationIssue(ImageInfo, "Image not selected", issueType: BreakLevel.Fatal, propertyName: "ImageInfo"));
                }
                else
                {
                    // The invalid-image flag is consulted only when an image is actually selected.
                    if (InvalidImage)
                        issues.Add(new ValidationIssue(ImageInfo, "Image is invalid", issueType: BreakLevel.Fatal, propertyName: "ImageInfo"));
                }
            }

            return issues.ToArray();
        }

        #region I/O
        ImageInfo imageInfo;
        string dataName;
        bool sizeToImage;
        bool showNoIconWhenImageMissing;
        string cssClass;

        public DataDescription[] InputData
        {
            get
            {
                // Declares the single input only in data mode with a non-empty name; otherwise it
                // returns null, not an empty array.
                if (!StaticImage)
                    if (!string.IsNullOrEmpty(DataName))
                        return new[]{new DataDescription((DecisionsNativeType)typeof(byte), dataName, true, false, true)};
                return null;
            }
        }

        public void ConsumeData(System.Collections.Generic.IDictionary<string, object> data)
        {
            // Does nothing in static mode, when the key is absent, or when the value is null, so
            // the previous image stays shown.
            if (!StaticImage)
            {
                if (data.ContainsKey(DataName))
                {
                    var value = data[DataName];
                    if (value != null)
                    {
                        // The value is expected to be a byte array holding encoded image data.
                        var buffer = (byte[])value;
                        // Buffers shorter than three bytes are ignored. This also keeps the index
                        // reads below in range.
                        if (buffer.Length < 3)
                            return;

                        // Buffers that begin with either signature named in the comments below are
                        // skipped and the previous source stays. Every other buffer is decoded.
                        if ((buffer[0] != 0x47 || buffer[1] != 0x49 || buffer[2] != 0x46) // GIF is not supported
                            && (buffer[0] != 0x42 || buffer[1] != 0x4d) //Bmp is not supported
                            )
                        {
                            var image = new BitmapImage();
                            image.SetSource(new MemoryStream(buffer));
                            TypedContent.Source = image;

                            // Resizes after the new bitmap is set, under the same conditions as
                            // any other source change.
                            UpdateImageSize();
                        }
                    }
                }
            }
        }
        #endregion // I/O

        /// <summary>
        /// Runs after loading finishes. A staged legacy image goes through the ImageInfo setter so
        /// its notification sets the source and resizes, and clearing tempImageInfo makes the
        /// getter return the real field. Without a staged image, the stored ImageInfo is shown
        /// directly.
        /// </summary>
        public void ReadComplete()
        {
            if (tempImageInfo != null)
            {
                ImageInfo = tempImageInfo;
                tempImageInfo = null;
            }
            else
                TypedContent.SetSource(ImageInfo);
        }

        /// <summary>
        /// Acts only when the data holds a string under "imageId". It switches to static mode
        /// first, which clears DataName, then points ImageInfo at the stored image with that id.
        /// Other data is ignored.
        /// </summary>
        public void Configure(ISilverContext context, Dictionary<string, object> data)
        {
            if (data.ContainsKey("imageId") && data["imageId"] is string)
            {
                StaticImage = true;
                ImageInfo = new ImageInfo()
                {
                    ImageType = ImageInfoType.Stored,
                    ImageId = (string)data["imageId"]
                };
            }
        }
    }
}
