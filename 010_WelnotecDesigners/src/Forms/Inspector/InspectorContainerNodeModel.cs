/*
 * Keeps a list of inspector nodes in step with the children of one form container and reports each
 * change through NodeAdded and NodeRemoved. Assigning Container detaches from the old container,
 * removes all current nodes, attaches to the new one, and replays its existing children as
 * additions. After that, the container's ComponentAdded and ComponentRemoved events keep the list
 * current. Children that are containers get InspectorContainerNode, so the tree nests. Any other
 * child gets a flat InspectorComponentNode. Each removed node is disposed before the removal event
 * is raised.
 */
using System;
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
    public class InspectorContainerNodeModel : ISilverTreeDynamicModel
    {
        private ISilverFormContainer container;
        /// <summary>
        /// Child nodes in the same order they were added; indexes in the events refer to positions
        /// in this list.
        /// </summary>
        private List<ISilverComponentNode> nodes;

        public InspectorContainerNodeModel(ISilverFormContainer container)
            : this()
        {
            Container = container;
        }
        protected InspectorContainerNodeModel()
        {
            this.nodes = new List<ISilverComponentNode>();
        }

        internal ISilverFormContainer Container
        {
            get { return container; }
            set
            {
                // Assigning the current container again does nothing, so the node list is not
                // rebuilt.
                if (container == value) return;

                if (container != null)
                {
                    container.ComponentAdded -= OnContainerComponentAdded;
                    container.ComponentRemoved -= OnContainerComponentRemoved;
                }

                // Removes from the end so each reported index is still valid at the time of the
                // event. The event fires while the node is still in the list.
                while (nodes.Count > 0)
                {
                    OnNodeRemoved(nodes[nodes.Count - 1], nodes.Count - 1);
                    nodes.RemoveAt(nodes.Count - 1);
                }

                container = value;

                if (container != null)
                {
                    container.ComponentAdded += OnContainerComponentAdded;
                    container.ComponentRemoved += OnContainerComponentRemoved;

                    // Existing children go through the same add handler as live additions, so both
                    // paths build identical nodes.
                    foreach (ISilverFormComponent component in container.Children)
                    {
                        OnContainerComponentAdded(container, new SilverFormContainerEventArgs(component));
                    }
                }
            }
        }

        private void OnContainerComponentAdded(ISilverFormContainer sender, SilverFormContainerEventArgs args)
        {
            // Ignores null targets and events from any container other than the current one.
            if (args.Target == null || sender != container) return;

            ISilverComponentNode node =
                !(args.Target is ISilverFormContainer)
                ? (ISilverComponentNode)new InspectorComponentNode(args.Target)
                : (ISilverComponentNode)new InspectorContainerNode((ISilverFormContainer)args.Target);

            nodes.Add(node);
            OnNodeAdded(node, nodes.Count - 1);
        }
        /// <summary>
        /// Finds the node by component reference. It removes the node from the list first and then
        /// reports it, and does nothing if no node matches.
        /// </summary>
        private void OnContainerComponentRemoved(ISilverFormContainer sender, SilverFormContainerEventArgs args)
        {
            if (args.Target == null || sender != container) return;

            ISilverNodeModel node;
            Int32 nodeIndex;

            if (FindNode(args.Target, out node, out nodeIndex))
            {
                nodes.RemoveAt(nodeIndex);
                OnNodeRemoved(node, nodeIndex);
            }
        }

        #region ISilverTreeModel Members

        /// <summary>
        /// Returns a copy, so callers cannot change the internal list.
        /// </summary>
        public virtual ISilverNodeModel[] Nodes
        {
            get { return this.nodes.ToArray(); }
        }

        #endregion

        #region ISilverTreeDynamicModel Members

        public event SilverTreeModelEventHandler NodeAdded;
        public event SilverTreeModelEventHandler NodeRemoved;

        protected virtual void OnNodeAdded(ISilverNodeModel node, Int32 nodeIndex)
        {
            if (NodeAdded != null) NodeAdded(this, new SilverTreeModelEventArgs(node, nodeIndex));
        }
        protected virtual void OnNodeRemoved(ISilverNodeModel node, Int32 nodeIndex)
        {
            if (node is IDisposable) ((IDisposable)node).Dispose();
            if (NodeRemoved != null) NodeRemoved(this, new SilverTreeModelEventArgs(node, nodeIndex));
        }

        #endregion

        /// <summary>
        /// Linear search by reference that stops at the first match. It returns false with index -1
        /// when the list is empty or has no match.
        /// </summary>
        private Boolean FindNode(ISilverFormComponent component, out ISilverNodeModel node, out Int32 nodeIndex)
        {
            node = null;
            nodeIndex = -1;

            if (nodes == null || nodes.Count == 0) return false;

            for (Int32 i = 0; i < nodes.Count; i++)
            {
                if (nodes[i].Component == component)
                {
                    node = nodes[nodeIndex = i];
                    return true;
                }
            }

            return false;
        }
    }
}
