/*
 * Shows a clickable image that, on a running form, selects one outcome path named by the
 * component's name. Text and OutcomePathName both read and write ComponentName. The
 * OnPropertyChanged override relays a ComponentName change to both, and an OutcomePathName change
 * on to PossibleOutcomeNames. The click handler is attached once, on first load and only at
 * runtime. It either submits directly or first asks through a Yes/No dialog. Load results reported
 * through ISilverImageContainer set HasInvalidImage, which validation turns into a fatal issue.
 * Legacy raw image bytes are staged in Read and applied in ReadComplete.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DecisionsFramework.Utilities.validation.Rules;
using System.Collections.Generic;
using NorbeTix.UI;
using NorbeTix.UI.Core.FormDesignerModel;
using DecisionsFramework.Design.Properties;
using NorbeTix.UI.Forms;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.ServiceLayer.Services.Image;
using System.Windows.Input;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Core;
using NorbeTix.UI.Contexts;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework;
using DecisionsFramework.Design;

namespace Welnotec.Components
{
    /// <summary>
    /// Image button that selects the outcome path named by ComponentName. It is clickable only on
    /// a running form.
    /// </summary>
    [SilverComponent("ImageButton")]
    public sealed class SilverImageButton : ContentBase<Image>, ISilverFormOutcomePathProvider, IElementLinkProvider, IReadComplete, IConfigurableComponent, ISilverImageContainer
    {
		/// <summary>
		/// Starts at 120 by 30 with no component name, so no outcome exists until one is entered.
		/// The image stretches to fill the component and shows a hand cursor.
		/// </summary>
		public SilverImageButton()
			: base(new Size(120, 30))
		{
			ComponentName = null;
			TypedContent.Stretch = System.Windows.Media.Stretch.Fill;
			TypedContent.Cursor = Cursors.Hand;
			Loaded += SilverImageButton_Loaded;
		}

		void SilverImageButton_Loaded(object sender, RoutedEventArgs e)
		{
			// Unsubscribes itself so the click handler is attached at most once, even if the
			// element loads again. In any other environment no click handler is attached.
			Loaded -= SilverImageButton_Loaded;
			if (EnvironmentState == SilverEnvironmentState.Runtime)
				TypedContent.MouseLeftButtonDown += OnButtonClick;
		}

        ImageInfo imageInfo;
        string cssClass;

        [WritableValue]
		[PropertyClassification(1, "Image", new[] { "Common Properties" })]
		public ImageInfo ImageInfo
		{
			get
			{
				return imageInfo;
			}
			set
			{
				// The notification sets the image source unless it was raised during a validation
				// update.
				imageInfo = value;
				OnPropertyChanged("ImageInfo");
            }
        }

        /// <summary>
        /// Has no field of its own; it stores into ComponentName. The OnPropertyChanged override
        /// re-raises Text when a ComponentName notification arrives.
        /// </summary>
        [WritableValue]
        [PropertyHidden]
		[PropertyClassification(1, "Text", new[] { "Common Properties" })]
		[EmptyStringRule]
		public string Text
		{
			get
			{
				return ComponentName;
			}
			set
			{
				ComponentName = value;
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

        [WritableValue]
        [PropertyClassification(10, "Needs Confirmation", new[] { "Behavior" })]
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

        /// <summary>
        /// A second alias of ComponentName; this is the name passed to SelectPath on click.
        /// </summary>
        [WritableValue]
        [OutcomePathNameValidation]
		[PropertyClassification(1, "Outcome Name", new[] { "Common Properties" })]
		public string OutcomePathName
		{
			get
			{
				return ComponentName;
			}
			set
			{
				ComponentName = value;
			}
		}

		public string[] PossibleOutcomeNames
		{
			get
			{
				// Returns an empty array when no outcome name is set, otherwise exactly one name.
				if (string.IsNullOrEmpty(OutcomePathName)) return new string[0];

				return new[] { OutcomePathName };
			}
		}

        public ElementUsageData[] GetElementUsages()
        {
            return ImageInfo == null ? null : ImageInfo.GetElementUsages();
        }

        bool needsConfirm = false;
        string confirmMessage = string.Empty;

        ImageInfo tempImageInfo = null;

        bool hasInvalidImage = false;
        [PropertyHidden]
        public bool HasInvalidImage 
        {
            get 
            {
                return hasInvalidImage;
            }
            set 
            {
                // Acts only when ChangeProperty reports a change. It then re-raises ImageInfo with
                // updatingValidation set, so listeners hear about the image while this class's
                // override skips calling SetSource again. The finally block resets the flag even
                // if a handler throws.
                if (ChangeProperty(ref hasInvalidImage, value, new[] { "HasInvalidImage" }))
                {
                    try
                    {
                        updatingValidation = true;
                        OnPropertyChanged("ImageInfo");
                    }
                    finally
                    {
                        updatingValidation = false;
                    }
                }
            } 
        }
        bool updatingValidation = false;

        #region ISilverImageContainer Interface
        void ISilverImageContainer.ImageLoaded()
        {
            // A successful load clears the invalid flag; the two methods below set it on a load
            // error or a missing image.
            HasInvalidImage = false;
        }

        void ISilverImageContainer.ErrorLoadingImage()
        {
            HasInvalidImage = true;
        }

        void ISilverImageContainer.ImageNotFound()
        {
            HasInvalidImage = true;
        }
        #endregion

        public override ValidationIssue[] GetValidationIssues()
		{
			var issues = new List<ValidationIssue>();

			issues.AddRange(base.GetValidationIssues());

            // A missing image and an image that failed to load are both fatal.
            if (ImageInfo == null)
            {
                issues.Add(new ValidationIssue(ImageInfo, "Image not selected", issueType: BreakLevel.Fatal, propertyName: "ImageInfo"));
            }
            else
            {
                if (HasInvalidImage) 
                    issues.Add(new ValidationIssue(ImageInfo, "Image is invalid", issueType: BreakLevel.Fatal, propertyName: "ImageInfo"));
            }

			return issues.ToArray();
		}
        
        #region Events

        protected override void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(sender, e);

			if (e.PropertyName == "ComponentName")
			{
				OnPropertyChanged("Text");
                OnPropertyChanged("OutcomePathName");
			}
            else if (e.PropertyName == "ImageInfo")
            {
                // Skips reloading the source when the notification came from a HasInvalidImage
                // change.
                if (!updatingValidation)
                {
                    TypedContent.SetSource(ImageInfo);
                }
            }
            else if (e.PropertyName == "OutcomePathName")
            {
                // PossibleOutcomeNames is derived from OutcomePathName, so its listeners are told
                // as well.
                OnPropertyChanged("PossibleOutcomeNames");
            }
		}

		void OnButtonClick(object sender, RoutedEventArgs args)
		{
			// Checks the environment again and needs a runtime form surface; without one the click
			// does nothing.
			if (EnvironmentState != SilverEnvironmentState.Runtime)
				return;

			var runtimeForm = this.GetProvidedStuff<ISilverRuntimeFormSurface>();
			if (runtimeForm == null)
				return;

            // Confirmation is asked only when NeedsConfirm is on and the message is not blank. For
            // example, NeedsConfirm true with a message of only spaces submits at once.
            if (!NeedsConfirm || string.IsNullOrWhiteSpace(ConfirmationMessage))
                SubmitForm(runtimeForm);
            else
            {
                var dialog = MessageDialog.Show("Submit Form", ConfirmationMessage, MessageDialogButton.YesNo, MessageDialogIcon.Warning, (s, e) =>
                {
                    // The callback reads the form back from the dialog's Tag, which is assigned
                    // just after Show returns. A null Tag or a No answer submits nothing.
                    ISilverRuntimeFormSurface form = (s as FrameworkElement).Tag as ISilverRuntimeFormSurface;
                    if (form != null && e.MessageDialogResult == MessageDialogButton.Yes)
                        SubmitForm(form);
                });
                
                dialog.Tag = runtimeForm;
            }
                
		}

		void SubmitForm(ISilverRuntimeFormSurface runtimeForm)
		{
			runtimeForm.SelectPath(OutcomePathName, true);
		}

        #endregion
        #region I/O

        // This is so we can be backwards compatible to version 1.0 of this control
        // which stored the image data as raw bytes. While we technically don't need to.
        public override void Read(DecisionsFramework.Design.ConfigurationStorage.ReadStream stream)
        {
            base.Read(stream);

            if (stream.ContainsValue("Image"))
            {
                var image = stream.GetValue<byte[]>("Image");
                if (image != null && image.Length > 0)
                {
                    // Same legacy handling as the plain image: a non-empty byte array becomes a
                    // pending raw-data image.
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
            // Applies a staged legacy image through the setter, so its notification sets the
            // source; otherwise it shows the stored ImageInfo.
            if (tempImageInfo != null)
            {
                ImageInfo = tempImageInfo;
                tempImageInfo = null;
            }
            else
                TypedContent.SetSource(ImageInfo);
        }

        public void Configure(ISilverContext context, Dictionary<string, object> data)
        {
            // Points ImageInfo at a stored image when the data carries a string "imageId"; any
            // other data is ignored.
            if (data.ContainsKey("imageId") && data["imageId"] is string)
            {
                ImageInfo = new ImageInfo()
                {
                    ImageType = ImageInfoType.Stored,
                    ImageId = (string)data["imageId"]
                };
            }
        }

        #endregion // I/O
    }
}
