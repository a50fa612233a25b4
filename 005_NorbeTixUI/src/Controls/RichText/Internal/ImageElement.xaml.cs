/*
 * Represents an img element inside a C1 rich text document. SetElement reads the src, width,
 * height, linkHref and linkTarget attributes into properties that also drive the XAML img control,
 * and GetElement writes those values back out. GetRuntimeView and GetDesignTimeView each build a
 * new C1InlineUIContainer image. Delete works only after SetDesignContainer has supplied the
 * hosting inline. RunAction opens LinkUri in a new browser window when it is set.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Providers;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Utilities.Data;
using C1.Silverlight.RichTextBox.Documents;

namespace NorbeTix.UI.Controls.RichText.Internal
{
    /// <summary>
    /// An image (see XAML) element that can display itself
    /// in a C1RichText control and stores and retrieves the
    /// source element's data.
    /// </summary>
    [DataMemberAccessorIgnoreParent]
    public partial class ImageElement : ContentControl, IRichUIElement
    {
        /// <summary>
        /// Stays empty until a src is applied. While it is empty or whitespace, GetElement leaves
        /// src out, and the views fail to build a Uri and show no picture.
        /// </summary>
        private string imageUri = String.Empty;
        /// <summary>
        /// NaN means no explicit size. GetElement omits the attribute, and an Image with a NaN
        /// Width or Height sizes itself to its content.
        /// </summary>
        private double width    = Double.NaN;
        private double height   = Double.NaN;

        private string linkUri;
        private string linkTarget;

        /// <summary>
        /// The inline that hosts this element, set through SetDesignContainer. While it is null,
        /// Delete is shown disabled and its handler returns early.
        /// </summary>
        C1Inline container;

        /// <summary>
        /// Constructor for deserialization
        /// </summary>
        private ImageElement()
        {
            // Every other constructor chains here, so the XAML parts such as img exist before any
            // property setter writes to them.
            InitializeComponent();
        }
        internal ImageElement(string imageUri, double width, double height)
            : this()
        {
            ImageUri = imageUri;
            ImageWidth = width;
            ImageHeight = height;
        }

        internal ImageElement(XElement element)
            : this()
        {
            SetElement(element);
        }

        public void RunAction()
        {
            // launch a browser
            if (LinkUri == null)
                return;
            // LinkUri already passed the Uri constructor in its setter, so the same string builds
            // again here; it opens under the _blank window name.
            HtmlPage.Window.Navigate(new Uri(LinkUri), "_blank"); ;
        }
        public void ShowContextMenu()
        {
            // Delete is built disabled when no design container has been set, so an element not
            // hosted in the editor only offers Edit.
            var menu = new ContextMenuView(new[] {
                new ContextMenuItem("Delete", OnDeleteMenuItemClick) { Disabled = container == null },
                new ContextMenuItem("Edit", OnEditMenuItemClick) });

            menu.AutoCloseMenu = menu.AutoHideMenu = true;
            menu.Highlighted = true;
            menu.HasIcons = true;
            menu.ShowAtRight(this);
        }

        private void OnDeleteMenuItemClick(ContextMenuItem item)
        {
            if (container == null)
                // unable to delete
                return;

            // If the provider lookup on this element finds no MergeRichTextEditor, there is
            // nothing to call DeleteInline on, and the click is ignored.
            var editor = this.GetProvidedStuff<MergeRichTextEditor>();
            if (editor == null)
                // unable to delete
                return;

            editor.DeleteInline(container);
        }
        private void OnEditMenuItemClick(ContextMenuItem item)
        {
            var ctrl = new ContextEditor();
            ctrl.SetContextBuilder(
                    new KnownContextBuilder(new ReflectionContextProvider(this)));
            ctrl.ShowInWindow("Edit Image Properties");
        }
        [PropertyClassification(0, "Image URI", "Image") ]
        public string ImageUri
        {
            get { return imageUri; }
            set
            {
                if (imageUri == value)
                    return;
                // The bitmap is assigned before the field. A null or non-absolute value therefore
                // throws in the Uri constructor and leaves both the image and imageUri unchanged.
                img.Source = new BitmapImage(new Uri(value));
                imageUri = value;
            }
        }
        [PropertyClassification(1, "Image width", "Image") ]
        public double ImageWidth
        {
            get { return width; }
            set
            {
                // NaN never equals itself, so assigning NaN always passes this check and is
                // reapplied to the img control.
                if (width == value)
                    return;
                width = value;
                img.Width = width;
            }
        }
        [PropertyClassification(2, "Image height", "Image") ]
        public double ImageHeight
        {
            get { return height; }
            set
            {
                if (height == value)
                    return;
                height = value;
                img.Height = height;
            }
        }
        [PropertyClassification(0, "Link URI", "Link"), ]
        public string LinkUri
        {
            get { return linkUri; }
            set
            {
                if (linkUri == value)
                    return;
                // The Uri is built only so that a null or non-absolute value throws before linkUri
                // changes; the Uri object is not kept.
                var uri = new Uri(value);
                linkUri = value;
            }
        }
        [PropertyClassification(1, "Link Window", "Link"), ]
        public string LinkTarget
        {
            get { return linkTarget; }
            set
            {
                if (linkTarget == value)
                    return;
                linkTarget = value;
            }
        }
        public void SetElement(XElement element)
        {
            // Each attribute is optional. A missing one leaves the current value untouched, so
            // applying a partial element to an existing instance merges into it.
            if (element == null || element.Name != "img")
                throw new InvalidOperationException("Invalid element type.");

            var src = element.Attribute("src");
            if (src != null)
                ImageUri = src.Value;
            var width = element.Attribute("width");
            if (width != null)
                ImageWidth = Double.Parse(width.Value, CultureInfo.InvariantCulture);
            var height = element.Attribute("height");
            if (height != null)
                ImageHeight = Double.Parse(height.Value, CultureInfo.InvariantCulture);
            var linkUri = element.Attribute("linkHref");
            if (linkUri != null)
                LinkUri = linkUri.Value;
            var linkTarget = element.Attribute("linkTarget");
            if (linkTarget != null)
                this.linkTarget = linkTarget.Value;
        }
        public XElement GetElement()
        {
            var element = new XElement("img");
            // Empty or whitespace strings and NaN sizes are skipped. An element with only a
            // 100-wide image and a src therefore yields just src and width="100".
            if (!String.IsNullOrWhiteSpace(imageUri))
                element.SetAttributeValue("src", imageUri);
            if (!Double.IsNaN(width))
                element.SetAttributeValue("width", width);
            if (!Double.IsNaN(height))
                element.SetAttributeValue("height", height);
            if (!String.IsNullOrWhiteSpace(linkUri))
                element.SetAttributeValue("linkHref", linkUri);
            if (!String.IsNullOrWhiteSpace(linkTarget))
                element.SetAttributeValue("linkTarget", linkTarget);
            return element;
        }

        public C1Inline GetRuntimeView()
        {
            // A new Image is made on each call, separate from the XAML img control, so several
            // views can exist without sharing a visual parent.
            var image = new Image();
            image.HorizontalAlignment = HorizontalAlignment.Left;
            image.VerticalAlignment = VerticalAlignment.Center;
            image.Width = this.ImageWidth;
            image.Height = this.ImageHeight;
            // An empty or malformed imageUri makes the Uri constructor throw. The exception is
            // swallowed, and the view is still returned without a picture.
            try
            {
            	image.Source = new BitmapImage(new Uri(imageUri));
            }
			catch {}
            return new C1InlineUIContainer { Content = image };
        }

        public void SetDesignContainer(C1Inline container)
        {
            // Until this is called, Delete stays disabled and cannot remove the element.
            this.container = container;
        }
        public C1Inline GetDesignTimeView()
        {
            // Built the same way as GetRuntimeView, including the swallowed error for a bad
            // imageUri.
            var image = new Image();
            image.HorizontalAlignment = HorizontalAlignment.Left;
            image.VerticalAlignment = VerticalAlignment.Center;
            image.Width = this.ImageWidth;
            image.Height = this.ImageHeight;
            try
            {
                image.Source = new BitmapImage(new Uri(imageUri));
            }
			catch {}
            return new C1InlineUIContainer { Content = image };
        }
    }
}
