/*
 * Tree nodes for the image picker: folder nodes that load their own contents through an
 * ImageTreeModel, and leaf nodes that carry one stored image document.
 */
namespace Welnotec.Designers.Forms.QuickAdd
{
	using NorbeTix.UI.Tree;
	using Welnotec.Designers.Forms.Toolbox;
	using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
	using NorbeTix.UI.Core.FormDesignerModel;
	using NorbeTix.UI.Forms;
	using System.Windows;
	using Welnotec.Components.Page;
    using DecisionsFramework.ServiceLayer.Services.Image;

    public class ImageTreeNode : SilverNodeModelBase<ImageTreeModel>
    {
        /// <summary>
        /// With the default arguments, the node lists the system Images folder, as
        /// ImagePickerStep's root does.
        /// </summary>
        public ImageTreeNode(string label = "", string folderId = null) : base(new ImageTreeModel(folderId))
        {
            this.Label = label;
        }
    }

    public class ImageDocumentNode : SilverNodeModelBase<DummyTreeModel>
    {
        public ImageDocument Image { get; private set; }

        public ImageDocumentNode(ImageDocument image) : base(new DummyTreeModel())
        {
            this.Image = image;
            // The image must not be null; its Name becomes the label.
            this.Label = image.Name;
        }
    }
}
