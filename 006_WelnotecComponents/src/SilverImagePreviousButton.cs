/*
 * An image that acts as a Previous button: at runtime, a left mouse press on the image calls
 * GoToPrevious. The image comes from ImageInfo, and every ImageInfo change is pushed to the Image
 * control through OnPropertyChanged. When stored data holds raw bytes under "Image", Read stages
 * them, and ReadComplete, which must follow Read, turns them into ImageInfo.
 */
using NorbeTix.UI.Core.FormDesignerModel;
using DecisionsFramework;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.ServiceLayer.Services.Image;
using NorbeTix.UI;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using MediaColor = System.Windows.Media.Color;
using SilverColors = System.Windows.Media.Colors;

namespace Welnotec.Components
{
    public sealed class SilverImagePreviousButton : BasePreviousButton<Image>, IReadComplete
    {
        [WritableValue()]
        [PropertyClassification(1, "Image", new[] { "Common Properties" })]
        public ImageInfo ImageInfo
        {
            get { return imageInfo; }
            set
            {
                imageInfo = value;
                OnPropertyChanged("ImageInfo");
            }
        }

        private ImageInfo imageInfo;
        /// <summary>
        /// Image read from raw stored bytes and waiting for ReadComplete; null otherwise.
        /// </summary>
        private ImageInfo tempImageInfo = null;
        private bool InvalidImage { get; set; }

        private string cssClass;

        [WritableValue]
        [PropertyClassification(-5, "Css Class", new[] { "View" })]
        [SelectStringEditor("CssClassList")]
        public string CssClass
        {
            get { return cssClass; }
            set
            {
                cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }

        public SilverImagePreviousButton()
            : base(new Size(120, 30))
        {
            ComponentName = "Image Previous Button";

            // The image fills the button's area and shows a hand cursor to mark it as clickable.
            this.TypedContent.Stretch = System.Windows.Media.Stretch.Fill;
            this.TypedContent.Cursor = Cursors.Hand;

            Loaded += SilverImagePreviousButton_Loaded;
        }

        protected override void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);

            if (e.PropertyName == "ImageInfo")
            {
                TypedContent.SetSource(ImageInfo);
            }
        }

        private void SilverImagePreviousButton_Loaded(object sender, RoutedEventArgs e)
        {
            // Removing the handler first keeps a repeated Loaded event from attaching it twice;
            // design-time instances get no handler at all.
            TypedContent.MouseLeftButtonDown -= OnButtonClick;
            if (EnvironmentState == SilverEnvironmentState.Runtime)
                TypedContent.MouseLeftButtonDown += OnButtonClick;
        }

        private void OnButtonClick(object sender, RoutedEventArgs e)
        {
            // A second runtime check, so the handler never navigates outside runtime.
            if (EnvironmentState != SilverEnvironmentState.Runtime)
                return;

            GoToPrevious();
        }

        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            issues.AddRange(base.GetValidationIssues());

            // A missing image is fatal; an image is reported invalid only when InvalidImage is
            // set.
            if (ImageInfo == null)
            {
                issues.Add(new ValidationIssue(ImageInfo, "Image not selected", null, BreakLevel.Fatal, "Image"));
            }
            else
            {
                if (InvalidImage)
                    issues.Add(new ValidationIssue(ImageInfo, "Image is invalid", null, BreakLevel.Fatal, "Image"));
            }

            return issues.ToArray();
        }

        public override void Read(ReadStream stream)
        {
            base.Read(stream);

            if (stream.ContainsValue("Image"))
            {
                // Empty or null byte arrays are ignored, leaving ImageInfo as the base read it.
                byte[] data = stream.GetValue<byte[]>("Image");
                if (data != null && data.Length > 0)
                {
                    // Held in tempImageInfo, not ImageInfo, until ReadComplete applies it.
                    tempImageInfo = new ImageInfo
                    {
                        ImageType = ImageInfoType.Dynamic,
                        RawData = data,
                    };
                }
            }
        }

        public void ReadComplete()
        {
            // Assigning ImageInfo raises its change, which sets the image source; without staged
            // bytes, the source is refreshed from the existing ImageInfo.
            if (tempImageInfo != null)
            {
                ImageInfo = tempImageInfo;
                tempImageInfo = null;
            }
            else TypedContent.SetSource(ImageInfo);
        }
    }
}
