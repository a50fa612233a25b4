/*
 * Supplies the quick-add tree with one leaf per designer component that has display data, and
 * keeps that list in step with the designer. The constructor builds the first set of leaves.
 * ContextUpdated builds a fresh set from the designer and diffs it against the current leaves. It
 * then applies additions, label changes and removals in place, raising NodeAdded and NodeRemoved
 * so a bound tree view can follow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeTix.UI.Tree;
using DecisionsFramework.Utilities;

namespace Welnotec.Designers.Flows.QuickAdd
{
    public class QuickAddExistingComponentsTree : ISilverTreeDynamicModel
    {
        private QuickAddExistingComponentLeafNode[] nodes;
        public QuickAddExistingComponentsTree(FlowDesignerContent designer, string fromStepId)
        {
            this.nodes = null;
            // Null components and components without display data are skipped; the leaf whose step
            // id equals fromStepId gets CanConnectTo false, every other leaf true.
            this.nodes = designer.GetComponents()
                .Where(c => c != null && c.DisplayData != null)
                .Select(c => new QuickAddExistingComponentLeafNode(c, c.FlowStepId != fromStepId))
                .ToArray();
        }

        #region ISilverTreeModel Members

        public ISilverNodeModel[] Nodes
        {
            get { return this.nodes; }
        }

        #endregion

        internal void ContextUpdated(FlowQuickAddContext context)
        {
            var components = context.Designer.GetComponents();
            QuickAddExistingComponentLeafNode[] newNodes = components
                .Where(c => c != null && c.DisplayData != null)
                .Select(c => new QuickAddExistingComponentLeafNode(c, c.FlowStepId != context.FromStepId))
                .ToArray();
            
            // Leaves are matched by FlowStepId, and a matched pair counts as changed when the
            // labels differ, so a renamed step keeps its leaf.
            var differences = ArrayUtilities.GetDifferences(this.nodes, newNodes, (a, b) => a.FlowStepId == b.FlowStepId, (a, b) => a.Label != b.Label);
            foreach (Difference<QuickAddExistingComponentLeafNode> diff in differences)
            {
                if (diff.Type == DifferenceType.Added)
                {
                    List<QuickAddExistingComponentLeafNode> newNodesList = new List<QuickAddExistingComponentLeafNode>(this.nodes);
                    // The difference's second index is used as the insert position in the current
                    // array, which is copied and replaced rather than resized.
                    newNodesList.Insert(diff.SecondIndex, diff.Second);
                    this.nodes = newNodesList.ToArray();
                    if (this.NodeAdded != null)
                        this.NodeAdded.Invoke(this, new SilverTreeModelEventArgs(diff.Second, diff.SecondIndex));
                }
                else if (diff.Type == DifferenceType.Changed)
                {
                    // The existing leaf object is kept and only relabeled, so a rename raises
                    // neither NodeAdded nor NodeRemoved.
                    diff.First.UpdateLabel(diff.Second.Label);
                }
                else if (diff.Type == DifferenceType.Remove)
                {
                    // The position is looked up again in the current array because earlier inserts
                    // and removals in this loop may have shifted it.
                    int index = Array.IndexOf(this.nodes, diff.First);
                    // A leaf no longer in the array is skipped, and no NodeRemoved event is raised
                    // for it.
                    if (index >= 0)
                    {
                        List<QuickAddExistingComponentLeafNode> newNodesList = new List<QuickAddExistingComponentLeafNode>(this.nodes);
                        newNodesList.RemoveAt(index);
                        this.nodes = newNodesList.ToArray();
                        if (this.NodeRemoved != null)
                            this.NodeRemoved.Invoke(this, new SilverTreeModelEventArgs(diff.First, index));
                    }
                }
            }
        }

        #region ISilverTreeDynamicModel Members

        public event SilverTreeModelEventHandler NodeAdded;
        public event SilverTreeModelEventHandler NodeRemoved;

        #endregion
    }
}
