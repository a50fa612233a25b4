/*
 * Adds search support to both inspector node types: matching against a component name and making a
 * fresh copy of a node. Matching ignores case and looks for the search text anywhere in the name.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Tree;
using Welnotec.Designers.Common.Inspector;

namespace Welnotec.Designers.Forms.Inspector
{
    public sealed partial class InspectorComponentNode : IInspectorSearchableNode
    {
        /// <summary>
        /// Both sides are lower-cased invariantly, and a null name or null search counts as empty.
        /// An empty search therefore matches every node, for example "" is found in "Button1".
        /// </summary>
        public Boolean IsMatch(String searchString)
        {
            String componentName  = this.Component.ComponentName ?? String.Empty;

            return componentName.ToLowerInvariant().Contains((searchString ?? String.Empty).ToLowerInvariant());
        }

        /// <summary>
        /// The copy is a new node with its own PropertyChanged subscription, so it needs disposing
        /// separately.
        /// </summary>
        public ISilverNodeModel Clone()
        {
            return new InspectorComponentNode(this.Component);
        }
    }

    public sealed partial class InspectorContainerNode : IInspectorSearchableNode
    {
        public Boolean IsMatch(String searchString)
        {
            String componentName = this.Model.Container.ComponentName ?? String.Empty;

            return componentName.ToLowerInvariant().Contains((searchString ?? String.Empty).ToLowerInvariant());
        }

        /// <summary>
        /// Builds an InspectorComponentNode for the container, so the copy has a dummy child model
        /// and no child nodes.
        /// </summary>
        public ISilverNodeModel Clone()
        {
            return new InspectorComponentNode(this.Model.Container);
        }
    }
}
