/*
 * Static part of the inspector tree: a "Surface" node whose only child is a "Root Container" leaf.
 * The child array is built on first read and then cached.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Tree;

namespace Welnotec.Designers.Forms.Inspector
{
    public sealed class InspectorSurfaceNode : SilverNodeModelBase<InspectorSurfaceNodeModel>
    {
        public InspectorSurfaceNode()
            : base(new InspectorSurfaceNodeModel())
        {
            Label = "Surface";
        }
    }

    public sealed class InspectorRootContainerNode : SilverNodeModelBase<DummyTreeModel>
    {
        public InspectorRootContainerNode()
            : base(new DummyTreeModel())
        {
            Label = "Root Container";
        }
    }

    public sealed class InspectorSurfaceNodeModel : ISilverTreeModel
    {
        private ISilverNodeModel[] nodes;

        public ISilverNodeModel[] Nodes
        {
            get
            {
                // Created once and returned as the same array on every later read.
                if (nodes == null) nodes = new ISilverNodeModel[] { new InspectorRootContainerNode() };

                return nodes;
            }
        }
    }
}
