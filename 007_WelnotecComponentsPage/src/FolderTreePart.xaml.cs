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

            // At run time and in preview the tree shows the real folders from a bare root node;
            // otherwise (the designer) it loads the dummy root, expands every node and ignores input.
            if ((this.EnvironmentState & (NorbeTix.UI.Core.FormDesignerModel.SilverEnvironmentState.Runtime
                | NorbeTix.UI.Core.FormDesignerModel.SilverEnvironmentState.Preview)) != 0)
            {
                // The root node is built from an empty id with the "[root]" label.
                this.tree.RootModelNode = new FolderNodeModel(string.Empty, "[root]");
            }
            else
            {
                this.LayoutRoot.IsHitTestVisible = false;
                this.tree.RootModelNode = new FolderDummyRootNode();
                this.tree.ExpandAll();
            }
        }
    }
}
