/*
 * Top node of the inspector tree, with a fixed "Surface" node followed by the nodes for the
 * surface's root container. The model tracks the surface's current root container and swaps it in
 * whenever RootContainerChanged fires. Because Nodes puts the surface node first, every add or
 * remove index from the base model is shifted by one so that it matches the returned array.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Tree;

namespace Welnotec.Designers.Forms.Inspector
{
    public sealed class InspectorRootNode : SilverNodeModelBase<InspectorRootNodeModel>
    {
        public InspectorRootNode(ISilverFormSurface surface)
            : base(new InspectorRootNodeModel(surface))
        { }
    }

    public sealed class InspectorRootNodeModel : InspectorContainerNodeModel
    {
        private ISilverNodeModel surfaceNode;

        /// <summary>
        /// The base parameterless constructor creates the node list before Container is assigned.
        /// </summary>
        public InspectorRootNodeModel(ISilverFormSurface surface)
        {
            this.Container = surface.RootContainer;
            // A new root container replaces the old one through the Container setter, which clears
            // and rebuilds all child nodes.
            surface.RootContainerChanged += (s, a) => this.Container = ((ISilverFormSurface)s).RootContainer;
        }

        public override ISilverNodeModel[] Nodes
        {
            get
            {
                // The surface node is created once on first read and reused afterwards, so it
                // stays the same object across calls.
                if (surfaceNode == null) surfaceNode = new InspectorSurfaceNode();

                List<ISilverNodeModel> nodes = new List<ISilverNodeModel>();

                nodes.Add(surfaceNode);
                nodes.AddRange(base.Nodes);

                return nodes.ToArray();
            }
        }
        protected override void OnNodeAdded(ISilverNodeModel node, int nodeIndex)
        {
            // Adds one for the leading surface node. Example: the first component, at list index
            // 0, is reported at index 1.
            base.OnNodeAdded(node, nodeIndex + 1);
        }
        protected override void OnNodeRemoved(ISilverNodeModel node, int nodeIndex)
        {
            base.OnNodeRemoved(node, nodeIndex + 1);
        }
    }
}
