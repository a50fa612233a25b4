/*
 * Provides a form component that plays a video in a MediaElement, either from an uploaded file or
 * from a URL, depending on PickVideoFile. The file bytes are persisted under "VideoData" through
 * Read and Save, and a change to VideoData or VideoURL reloads the source and starts playback.
 * Validation requires whichever source the toggle selects. The component takes part in form data
 * as a consumer but declares no inputs and ignores any data it receives.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using ImageTools.IO.Png;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Core;
using NorbeTix.UI.Providers;
using DecisionsFramework;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.ConfigurationStorage;

namespace Welnotec.Components
{
    [SilverComponent("Video")]
    public sealed class SilverVideo : ContentBase<MediaElement>, ISilverFormDataConsumer
    {
        #region Properties

        /// <summary>
        /// Uploaded video bytes, persisted explicitly in Read and Save alongside the base state.
        /// </summary>
        private byte[] videoFile = null;
        private bool pickVideoFile = false;
        private string videoURL;

        #endregion

        public override void Read(DecisionsFramework.Design.ConfigurationStorage.ReadStream stream)
        {
            base.Read(stream);

            // The key must match the one written in Save, or the uploaded file is not restored.
            this.videoFile = stream.GetValue<byte[]>("VideoData");
        }

        public override void Save(DecisionsFramework.Design.ConfigurationStorage.WriteStream stream)
        {
            base.Save(stream);

            stream.Add("VideoData", this.videoFile);
        }

        [PropertyHidden()]
        public override int TabOrder
        {
            get;
            set;
        }

        /// <summary>
        /// Switches between the file picker and the URL editor. Changing it does not reload the
        /// video, because OnPropertyChanged reacts only to VideoData and VideoURL.
        /// </summary>
        [WritableValue]
        [PropertyClassification(1, "Pick Video File", new string[] { "Video Data" })]
        public bool PickVideoFile
        {
            get
            {
                return this.pickVideoFile;
            }

            set
            {
                ChangeProperty(ref pickVideoFile, value, "PickVideoFile");
            }

        }

        [WritableValue()]
        [PropertyClassification(1, "Video File", new string[] { "Video Data" })]
        [FileContentPickerEditor(FileType.Binary)]
        [PropertyHiddenByValue("PickVideoFile", true, false)]
        public byte[] VideoData
        {
            get
            {
                return this.videoFile;
            }
            set
            {
                ChangeProperty(ref videoFile, value, "VideoData");
            }
        }

        [WritableValue]
        [PropertyClassification(1, "Video URL", new string[] { "Video Data" })]
        [PropertyHiddenByValue("PickVideoFile", true, true)]
        public string VideoURL
        {
            get
            {
                return this.videoURL;
            }

            set
            {
                ChangeProperty(ref videoURL, value, "VideoURL");
            }

        }

        string cssClass;

        [WritableValue]
        [PropertyClassification(-5, "Css Class", new string[] { "View" })]
        [SelectStringEditor("CssClassList")]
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

        public SilverVideo()
            : base(new System.Windows.Size(400, 300))
        { }

        protected override void OnPropertyChanged(Object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);

            if (e.PropertyName == "VideoData" || e.PropertyName == "VideoURL")
            {
                this.SetImageSource();
            }
        }

        /// <summary>
        /// A non-blank URL wins when PickVideoFile is false. Otherwise, including when the URL is
        /// blank, non-empty file bytes are played from a memory stream. If neither applies nothing
        /// changes. Any exception, such as a UriFormatException from a relative or malformed URL,
        /// is caught and ignored, leaving the element's current source in place.
        /// </summary>
        private void SetImageSource()
        {
            try
            {
                if (!this.pickVideoFile && !String.IsNullOrWhiteSpace(this.videoURL))
                {
                    TypedContent.Source = new Uri(this.videoURL);
                    TypedContent.Play();
                }

                else
                {
                    if (this.videoFile != null && this.videoFile.Length != 0)
                    {
                        TypedContent.SetSource(new MemoryStream(this.videoFile));
                        TypedContent.Play();
                    }
                }
            }
            catch
            {
            }
        }

        #region IConsumeData Members

        /// <summary>
        /// Returning null declares no input data for this component.
        /// </summary>
        public DataDescription[] InputData
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Data arriving from the form is ignored.
        /// </summary>
        public void ConsumeData(IDictionary<string, object> data)
        {
            //Not Necessary
        }

        #endregion

        /// <summary>
        /// Adds one fatal issue tied to the property that needs fixing: "VideoData" when picking a
        /// file but none is stored, or "VideoURL" when using a URL that is blank or whitespace.
        /// </summary>
        public override DecisionsFramework.ValidationIssue[] GetValidationIssues()
        {
            List<DecisionsFramework.ValidationIssue> issues = new List<DecisionsFramework.ValidationIssue>();

            issues.AddRange(base.GetValidationIssues());

            if (this.PickVideoFile && (this.videoFile == null || this.videoFile.Length == 0))
                issues.Add(new DecisionsFramework.ValidationIssue(this, "A file must be selected", null, DecisionsFramework.BreakLevel.Fatal, "VideoData"));

            else if (!this.PickVideoFile && String.IsNullOrWhiteSpace(this.videoURL))
                issues.Add(new DecisionsFramework.ValidationIssue(this, "Video URL is required", null, DecisionsFramework.BreakLevel.Fatal, "VideoURL"));

            return issues.ToArray();
        }
    }
}
