/*
 * Wizard step that lets the user pick a stored image from a folder tree and previews it. On submit
 * it either adds a new image part to the form or hands the image to an updater that applies it to
 * an existing component. The root ImageTreeNode has no folder ID, which ImageTreeModel resolves to
 * the system Images folder.
 */
using NorbeTix.UI;
using NorbeTix.UI.Controls.MiniWizard;
using NorbeTix.UI.Forms;
using DecisionsFramework.ServiceLayer.Services.Document;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Services.Image;
using Welnotec.Components.Page;
using Welnotec.Designers.Forms.Toolbox;
using System;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Controls.Timber;
using NorbeTix.UI.Tree;

namespace Welnotec.Designers.Forms.QuickAdd
{
    public partial class ImagePickerStep : QuickAddContentStepBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ImagePickerStep"/> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <exception cref="System.ArgumentNullException">context</exception>
        public ImagePickerStep(FormQuickAddContext context)
            : this(null, context)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ImagePickerStep"/> class.
        /// </summary>
        /// <param name="updater">The updater.</param>
        /// <param name="context">The context.</param>
        /// <exception cref="System.ArgumentNullException">context</exception>
        public ImagePickerStep(IImageUpdater updater, FormQuickAddContext context)
        {
            // A null updater is allowed and selects the plain image-part path in Submit; only the
            // context is required.
            if (context == null)
                throw new ArgumentNullException(nameof(context));

            this.updater = updater;
            this.context = context;

            // InitializeComponent must run before tree and img are used, because they are created
            // from the markup.
            InitializeComponent();

            this.tree.SelectedNodeChanged += this.OnSelectedNodeChanged;
            this.tree.RootModelNode = new ImageTreeNode();
        }

        /// <summary>
        /// Called when [selected node changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="NorbeTix.UI.Controls.Timber.SilverTreeNodeEventArgs"/> instance containing the event data.</param>
        private void OnSelectedNodeChanged(object sender, SilverTreeNodeEventArgs args)
        {            
            if (args.NodeModel is ImageDocumentNode)
            {
                // Shows the preview by stored image ID, makes the step valid and offers the
                // Advanced button. A folder selection clears the preview and makes the step
                // invalid.
                this.img.SetSourceFromStoredImage(((ImageDocumentNode)args.NodeModel).Image.ImageId);
                this.IsValid = true;
                this.HasAdvancedButton = true;
            }
            else
            {
                this.img.Source = null;
                this.IsValid = false;
            }
        }

        /// <summary>
        /// Actual handler of Submit
        /// </summary>
        public override void Submit(string button)
        {
            var node = this.tree.SelectedNode == null ? null : this.tree.SelectedNode.NodeData as ImageDocumentNode;
            if (node != null)
            {
                ImageInfo info = new DecisionsFramework.ServiceLayer.Services.Image.ImageInfo
                {
                    ImageType = ImageInfoType.StoredImage,
                    ImageId = node.Image.ImageId
                };

                if (updater != null)
                {
                    // The wrapper routes the updater's add-component call back into this step's
                    // AddComponent with the button name. For ConfigurableButtonImageUpdater, that
                    // sets the button to the image type, assigns this info and adds the button.
                    updater.UpdateImage(info, new FormQuickAddContextWrapper(context, button, this));
                }
                else
                {
                    // With no updater, a new ImagePart carrying the image is added to the form.
                    ImagePart image = new ImagePart { Image = info };

                    AddComponent(button, context, image);
                }
                // The step completes only when an image document is selected; with any other
                // selection, Submit does nothing.
                InvokeCompleted(button);
            }
        }

        #region Implementation

        private FormQuickAddContext context;
        private IImageUpdater updater;
        #endregion
    }
}
