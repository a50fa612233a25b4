/*
 * Hosts either a plain Button or an ActionButton and switches between them as SelectedButtonType
 * changes, giving each a theme style key. It then fills the content with the Text or, in Image
 * mode, an Image. Type changes and Text or Image changes all end in UpdateContent. Whenever the
 * hosted control is replaced, the click handler moves to the new one, and it is attached only
 * outside design mode. Read collects saved image settings into a pending ImageInfo, which
 * ReadComplete assigns to Image once loading is finished.
 */
using System;
using System.ComponentModel;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;

using NorbeTix.UI.Core;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Contexts;
using NorbeTix.UI;

using DecisionsFramework.Design;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;

using Welnotec.Controls;
using DecisionsFramework.ServiceLayer.Services.Image;

namespace Welnotec.Components.Page.Components
{
    using SilverComponent = DecisionsFramework.Design.AutoRegisterFormComponent;

    [SilverComponent("ConfigurableButton")]
    public abstract class ConfigurableButton : ContentBase<Button>, IElementLinkProvider, IReadComplete
    {
        /// <summary>
        /// The SelectedButtonType property, registered once for all buttons; the default is
        /// PrimaryActionButton, and every change runs UpdateType.
        /// </summary>
        static readonly DependencyProperty buttonType = DependencyProperty.Register("SelectedButtonType", typeof(ButtonType), typeof(ConfigurableButton), new PropertyMetadata(ButtonType.PrimaryActionButton, OnButtonTypeChanged));
        /// <summary>
        /// Holds an image parsed by Read until ReadComplete applies it; null means nothing is
        /// pending.
        /// </summary>
        ImageInfo tempImageInfo = null;
        public ConfigurableButton()
            : base(new Size(100, 20))
        {
            // The same default string goes into both the Text field and the hosted button's
            // content.
            TypedContent.Content = Text = "Open URL";
        }

        public override void Initialize()
        {
            base.Initialize();

            // Removing before adding keeps repeated Initialize calls from attaching the handler
            // more than once.
            this.TypedContent.Click -= OnConfigurableButtonClicked;
            if (!IsInDesignMode) this.TypedContent.Click += OnConfigurableButtonClicked;

        }
        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);

            // Detaching from the outgoing control stops a replaced button from still firing the
            // action.
            if (oldContent != null && oldContent is Button) ((Button)oldContent).Click -= OnConfigurableButtonClicked;
            if (newContent != null && newContent is Button && !IsInDesignMode) ((Button)newContent).Click += OnConfigurableButtonClicked;

            // Each new control needs the current style key and text or image, so the type is
            // reapplied after every swap.
            UpdateType();
        }

        #region Events

        public abstract void OnConfigurableButtonClicked(object sender, RoutedEventArgs e);

        #endregion

        #region Properties
        string text;
        [WritableValue]
        [RequiredProperty("Text can not be null")]
        [PropertyHiddenByValue("SelectedButtonType", ButtonType.Image, true)]
        [PropertyClassification(2, "Text", new string[] { "Component Settings" })]
        public string Text
        {
            get { return text; }
            set { text = value; OnPropertyChanged("Text"); }
        }

        ImageInfo image;
        [WritableValue]
        [PropertyClassification(2, "Image", new string[] { "Component Settings" })]
        [PropertyHiddenByValue("SelectedButtonType", ButtonType.Image, false)]
        public ImageInfo Image
        {
            get { return image; }
            set { image = value; OnPropertyChanged("Image"); }
        }


        #region IElementLinkProvider Members

        public virtual ElementUsageData[] GetElementUsages()
        {
            // Returns null when no image is set; otherwise the image reports its own usages.
            return Image == null ? null : Image.GetElementUsages();
        }
        #endregion

        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);

            // Only these two properties change what is displayed, so other notifications skip the
            // content refresh.
            if (e.PropertyName == "Text" || e.PropertyName == "Image")
            {
                UpdateContent();
            }
        }

        [WritableValue]
        [PropertyClassification(1, "Button Type", new string[] { "Component Settings" })]
        public ButtonType SelectedButtonType
        {
            get { return (ButtonType)GetValue(buttonType); }
            set { SetValue(buttonType, value); }
        }
        private static void OnButtonTypeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ConfigurableButton button = (sender as ConfigurableButton);
            button.UpdateType();
        }
        /// <summary>
        /// Order matters. The content control is first ensured to be the right kind, then the style
        /// key is set on the possibly new TypedContent, then its content is filled. Last, the
        /// change is announced.
        /// </summary>
        private void UpdateType()
        {
            if (SelectedButtonType == ButtonType.Button)
            {
                this.EnsureContentIsButton();
                ThemeManager.SetStyleKey(TypedContent, "Button");
            }
            else if (SelectedButtonType == ButtonType.Link)
            {
                this.EnsureContentIsButton();
                ThemeManager.SetStyleKey(TypedContent, "ButtonAsLink");
            }
            else if (SelectedButtonType == ButtonType.PrimaryActionButton)
            {
                this.EnsureContentIsActionButton();
                ThemeManager.SetStyleKey(TypedContent, "ActionButtonStyle");
            }
            else if (SelectedButtonType == ButtonType.SecondaryActionButton)
            {
                this.EnsureContentIsActionButton();
                ThemeManager.SetStyleKey(TypedContent, "ActionButtonSecondaryStyle");
            }
            else if (SelectedButtonType == ButtonType.Image)
            {
                this.EnsureContentIsButton();
                ThemeManager.SetStyleKey(TypedContent, "ImageButton");
            }

            UpdateContent();
            this.OnPropertyChanged("SelectedButtonType");
        }
        private void EnsureContentIsButton()
        {
            // Keeps an existing plain Button. Null content or an ActionButton is replaced, so
            // Button, Link and Image share one Button instance and only the style key differs.
            if (TypedContent != null && !(TypedContent is ActionButton)) return;
            this.SetTypedContent(new Button());
        }
        private void EnsureContentIsActionButton()
        {
            // Primary and secondary types share the same ActionButton instance; only the style key
            // changes.
            if (TypedContent is ActionButton) return;
            this.SetTypedContent(new ActionButton()
            {
                IsStandAlone = true,
                Info = new ActionButtonInfo()
                {
                    Actions = null,
                    EntityId = null,
                    EntityTypeName = null,
                    FolderId = null
                }
            });

            ((ActionButton)TypedContent).Margin = new Thickness(0); // let container add margins
            // Enforces a minimum height of 30: the default 20 becomes 30, while 40 stays 40.
            if (this.RequestedHeight < 30) RequestedHeight = 30;
        }
        private void UpdateContent()
        {
            // Image mode reuses an Image already in the button and creates one only when the
            // content is something else, such as text.
            if (SelectedButtonType == ButtonType.Image)
            {
                var image = TypedContent.Content as Image;
                if (image == null)
                    TypedContent.Content = image = new Image();

                ImageExtenders.SetSource(image, this.image);
            }
            else
                this.SetContentText(Text);
        }

        private void SetContentText(string text)
        {
            // An ActionButton shows its label through Info rather than Content.
            if (this.TypedContent is ActionButton)
            {
                ((ActionButton)this.TypedContent).Info.Label = text;
                // Force it to re-evaluate button style based on label and entity action
                ((ActionButton)this.TypedContent).Info = ((ActionButton)this.TypedContent).Info;
            }
            else if (this.TypedContent != null)
                this.TypedContent.Content = text;
        }
        #endregion


        public override void Read(ReadStream stream)
        {
            base.Read(stream);

            // Without an "ImageSource" value no image is pending. An unrecognised source leaves an
            // ImageInfo with default settings, and a missing content, document or URL key yields
            // null.
            if (stream.ContainsValue("ImageSource"))
            {
                tempImageInfo = new ImageInfo();
                ImageSource imageSource = stream.GetValue<ImageSource>("ImageSource");

                if (imageSource == ImageSource.Image)
                {
                    tempImageInfo.ImageType = ImageInfoType.UploadNewImage;
                    tempImageInfo.RawData = stream.GetValue<byte[]>("ImageContent", null);
                }
                else if (imageSource == ImageSource.ImageDocument)
                {
                    tempImageInfo.ImageType = ImageInfoType.Document;
                    tempImageInfo.DocumentId = stream.GetValue<string>("ImageDocument", null);
                }
                else if (imageSource == ImageSource.Url)
                {
                    tempImageInfo.ImageType = ImageInfoType.URL;
                    tempImageInfo.ImageUrl = stream.GetValue<string>("ImageUrl", null);
                }
            }
        }

        public void ReadComplete()
        {
            // Assigning Image runs its setter and change notification. With nothing pending,
            // UpdateContent runs directly so the loaded Text is shown. The field is cleared so a
            // later ReadComplete does not reapply the same image.
            if (tempImageInfo != null)
            {
                Image = tempImageInfo;
                tempImageInfo = null;
            }
            else
                UpdateContent();
        }
    }
}
