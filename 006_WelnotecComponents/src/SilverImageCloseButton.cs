/*
 * Shows an image that, when clicked on a running form, closes the runtime form, optionally after a
 * Yes/No confirmation. The click handler is attached once, on first load and only at runtime.
 * CloseForm looks up the form surface at the moment of closing. Setting ImageInfo pushes the new
 * source into the Image control. Legacy raw image bytes read by Read are applied in ReadComplete.
 * Validation requires an image and reports its issues under the property name "Image".
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using NorbeTix.UI;
using DecisionsFramework.ServiceLayer.Services.Image;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Providers;
using System.Collections.Generic;
using DecisionsFramework;
using NorbeTix.UI.Dialogs;
using DecisionsFramework.Design;

namespace Welnotec.Components
{
    /// <summary>
    /// Image button that closes the runtime form, with optional confirmation. It is clickable only
    /// on a running form.
    /// </summary>
    public class SilverImageCloseButton : ContentBase<Image>, IElementLinkProvider, IReadComplete
    {
        /// <summary>
        /// Uses a fixed component name and a default size of 120 by 30, with the image stretched to
        /// fill and a hand cursor.
        /// </summary>
        public SilverImageCloseButton()
            : base(new Size(120, 30))
        {
            ComponentName = "ImageCloseButton";
            TypedContent.Stretch = System.Windows.Media.Stretch.Fill;
            TypedContent.Cursor = Cursors.Hand;
            this.Loaded += new RoutedEventHandler(SilverImageButton_Loaded);
        }

        ImageInfo imageInfo;

        [WritableValue]
        [PropertyClassification(1, "Image", new[] { "Data" })]
        public ImageInfo ImageInfo
        {
            get
            {
                return imageInfo;
            }
            set
            {
                imageInfo = value;
                OnPropertyChanged("ImageInfo");
            }
        }

        [WritableValue]
        [PropertyClassification(10, "Needs Confirmation", new[] { "Action Confirmation" })]
        public bool NeedsConfirm
        {
            get
            {
                return needsConfirm;
            }
            set
            {
                if (needsConfirm == value) return;

                needsConfirm = value;
                OnPropertyChanged("NeedsConfirm");
            }
        }

        [WritableValue]
        [PropertyClassification(20, "Confirmation Message", new[] { "Action Confirmation" })]
        [PropertyHiddenByValue("NeedsConfirm", false, true)]
        public string ConfirmationMessage
        {
            get
            {
                return confirmMessage;
            }
            set
            {
                if (confirmMessage == value) return;

                confirmMessage = value;
                OnPropertyChanged("ConfirmationMessage");
            }
        }

        public ElementUsageData[] GetElementUsages()
        {
            return ImageInfo == null ? null : ImageInfo.GetElementUsages();
        }

        bool needsConfirm = false;
        string confirmMessage = string.Empty;

        ImageInfo tempImageInfo = null;

        /// <summary>
        /// Flag consulted by validation to report a selected image as invalid.
        /// </summary>
        private bool InvalidImage
        {
            get;
            set;
        }

        protected override void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);

            if (e.PropertyName == "ImageInfo")
            {
                TypedContent.SetSource(ImageInfo);
            }
        }

        void SilverImageButton_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribes itself so the click handler is attached at most once, and only in the
            // runtime environment.
            Loaded -= SilverImageButton_Loaded;
            if (EnvironmentState == SilverEnvironmentState.Runtime)
                TypedContent.MouseLeftButtonDown += OnButtonClick;
        }

        void OnButtonClick(object sender, RoutedEventArgs e)
        {
            // we can close the form
            if (EnvironmentState != SilverEnvironmentState.Runtime)
                return;

            // Closes at once unless NeedsConfirm is on and the message is not blank. Otherwise a
            // Yes answer in the dialog closes the form, and No leaves it open.
            if (!NeedsConfirm || string.IsNullOrWhiteSpace(ConfirmationMessage))
            {
                CloseForm();
            }
            else
            {
                var dialog = MessageDialog.Show("Close Form", ConfirmationMessage, MessageDialogButton.YesNo, MessageDialogIcon.Warning, (s, a) =>
                {
                    if (a.MessageDialogResult == MessageDialogButton.Yes)
                        CloseForm();
                });
            }
        }

        void CloseForm()
        {
            // The form surface is looked up when closing rather than at click time; if none is
            // provided, nothing happens.
            var runtimeForm = this.GetProvidedStuff<ISilverRuntimeFormSurface>();

            if (runtimeForm != null)
                runtimeForm.Close(true);
        }

        public override ValidationIssue[] GetValidationIssues()
        {
            var issues = new List<ValidationIssue>();

            issues.AddRange(base.GetValidationIssues());

            // Both issues are reported under the property name "Image".
            if (ImageInfo == null)
            {
                issues.Add(new ValidationIssue(ImageInfo, "Image not selected", issueType: BreakLevel.Fatal, propertyName: "Image"));
            }
            else
            {
                if (InvalidImage)
                    issues.Add(new ValidationIssue(ImageInfo, "Image is invalid", issueType: BreakLevel.Fatal, propertyName: "Image"));
            }

            return issues.ToArray();
        }


        #region I/O

        // This is so we can be backwards compatible to version 1.0 of this control
        // which stored the image data as raw bytes. While we technically don't need to.
        public override void Read(DecisionsFramework.Design.ConfigurationStorage.ReadStream stream)
        {
            base.Read(stream);

            // A non-empty legacy "Image" byte array is staged as a raw-data image until
            // ReadComplete.
            if (stream.ContainsValue("Image"))
            {
                var image = stream.GetValue<byte[]>("Image");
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

        public void ReadComplete()
        {
            // A staged image goes through the ImageInfo setter, whose notification sets the
            // source, and is then cleared; otherwise the stored ImageInfo is shown directly.
            if (tempImageInfo != null)
            {
                ImageInfo = tempImageInfo;
                tempImageInfo = null;
            }
            else
                TypedContent.SetSource(ImageInfo);
        }

        #endregion // I/O
    }
}
