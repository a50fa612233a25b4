/*
 * Represents an a element inside a C1 rich text document. SetElement copies the element's text and
 * its target and href attributes into properties that also update the XAML link control, and
 * GetElement rebuilds the element from the fields. GetRuntimeView and GetDesignTimeView each
 * produce a new C1Hyperlink holding a single run of the label. Delete works only after
 * SetDesignContainer has supplied the hosting inline, and RunAction opens NavigateUri in a new
 * browser window.
 */
using System;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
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
    /// A link (see XAML) element that can display itself
    /// in a C1RichText control and stores and retrieves the
    /// source element's data.
    /// </summary>
    [DataMemberAccessorIgnoreParent]
    public partial class LinkElement : ContentControl, IRichUIElement
    {
        private string  label;
        private string  targetName;
        private string   navigateUri;

        /// <summary>
        /// The hosting inline, set through SetDesignContainer. While it is null, Delete stays
        /// disabled and its handler returns without asking the editor.
        /// </summary>
        C1Inline container;

        /// <summary>
        /// Constructor for deserialization
        /// </summary>
        internal LinkElement()
        {
            // Runs before any setter, so the link control exists when Label, TargetName or
            // NavigateUri write to it.
            InitializeComponent();
        }
        internal LinkElement(XElement element)
            : this()
        {
            SetElement(element);
        }

        /// <summary>
        /// Opens NavigateUri under the _blank window name.
        /// </summary>
        public void RunAction()
        {
            // launch a browser
            HtmlPage.Window.Navigate(new Uri(NavigateUri), "_blank"); ;
        }
        public void ShowContextMenu()
        {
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

            // If the provider lookup finds no MergeRichTextEditor, there is nothing to delete
            // from, and the click is ignored.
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
            ctrl.ShowInWindow("Edit Link Properties");
        }

        [PropertyClassification(0, "Label", "Link")]
        public string Label
        {
            get { return label; }
            set
            {
                if (label == value)
                    return;
                label = value;
                // Only the displayed text falls back to n/a for an empty or whitespace label. The
                // label field keeps the given value, and GetElement writes it unchanged.
                this.link.Content = ! String.IsNullOrWhiteSpace(label) ? label : "n/a";
            }
        }
        [PropertyClassification(2, "Target Window", "Link")]
        public string  TargetName
        {
            get { return targetName; }
            set
            {
                if (targetName == value)
                    return;
                targetName = value;
                this.link.TargetName = targetName;
            }
        }
        [PropertyClassification(1, "Target URI", "Link")]
        public string NavigateUri
        {
            get { return navigateUri; }
            set
            {
                if (navigateUri == value)
                    return;
                // The control's Uri is set first, so a null or non-absolute value throws and
                // navigateUri keeps its previous value.
                this.link.NavigateUri = new Uri(value);
                navigateUri = value;
            }
        }
        public void SetElement(XElement element)
        {
            if (element == null || element.Name != "a")
                throw new InvalidOperationException("Invalid element type.");
            // element.Value joins the text of all descendant text nodes, so markup nested inside
            // the a element is flattened into the label.
            this.Label = element.Value;
            // target and href are optional; a missing attribute leaves the current property as it
            // was.
            var target = element.Attribute("target");
            if (target != null)
                TargetName = target.Value;
            var href = element.Attribute("href");
            if (href != null)
                NavigateUri = href.Value;
        }
        public XElement GetElement()
        {
            var element = new XElement("a");
            if (!String.IsNullOrWhiteSpace(targetName))
                element.SetAttributeValue("target", targetName);
            if (!String.IsNullOrWhiteSpace(navigateUri))
                element.SetAttributeValue("href", navigateUri);
            element.Value = label;
            return element;
        }
        public C1Inline GetRuntimeView()
        {
        	// A new hyperlink is made on each call, independent of the XAML link control, and the
        	// label becomes its only run.
        	C1Hyperlink hyper = new C1Hyperlink();
            hyper.TargetName = this.targetName;
            // A null or malformed navigateUri throws in the Uri constructor. The exception is
            // swallowed, so the hyperlink is still returned, without a destination.
            try
            {
            	hyper.NavigateUri = new Uri(this.navigateUri);
            }
			catch {}
            hyper.Inlines.Add(new C1Run { Text = label });
        	return hyper;
        }

        public void SetDesignContainer(C1Inline container)
        {
            this.container = container;
        }
        public C1Inline GetDesignTimeView()
        {
        	// Built the same way as GetRuntimeView.
        	C1Hyperlink hyper = new C1Hyperlink();
            hyper.TargetName = this.targetName;
            try
            {
            	hyper.NavigateUri = new Uri(this.navigateUri);
            }
			catch {}
            hyper.Inlines.Add(new C1Run { Text = label });
        	return hyper;
        }
    }
}
