using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Tree;
using DecisionsFramework.ServiceLayer.Services.Folder;
using Welnotec.Components.Page.FolderModel;

namespace Welnotec.Components.Page
{
    public partial class FolderTreePart 
    {
        public FolderTreePart()
        {
            InitializeComponent();
            this.Title = "Folder Browser";
        }

        public override void InitializePart(DecisionsFramework.SL.PageContext context)
        {
            base.InitializePart(context);

            // In the designer the tree shows a bare root node and ignores input;
            // otherwise it loads the dummy root and expands every node.
            if ((this.EnvironmentState & (NorbeTix.UI.Core.FormDesignerModel.SilverEnvironmentState.Design
                | NorbeTix.UI.Core.FormDesignerModel.SilverEnvironmentState.Unknown)) != 0)
            {
                this.LayoutRoot.IsHitTestVisible = false;
                // The root node is built from an empty id with the "[root]" label.
                this.tree.RootModelNode = new FolderNodeModel(string.Empty, "[root]");
            }
            else
            {
                this.tree.RootModelNode = new FolderDummyRootNode();
                this.tree.ExpandAll();
            }
        }
    }
}
