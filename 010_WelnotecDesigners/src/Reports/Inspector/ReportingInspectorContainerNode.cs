/*
 * Builds the report inspector tree. ReportInspectorContainerModel puts two fixed nodes, data
 * sources and filters, in front of the nodes its base supplies, and ReportInspectorContainerNode
 * wraps a new such model. Each fixed node is a ReportingInspectorContainerNode labelled with its
 * model type's name, over an empty dummy model. Because of these two leading nodes, index changes
 * reported through the base are shifted by two so they match the combined list.
 */
using NorbeTix.UI.Tree;
using Welnotec.Designers.Forms.Inspector;
using System.Collections.Generic;

namespace Welnotec.Designers.Reports.Inspector
{
    public sealed class ReportingInspectorContainerNode : SilverNodeModelBase<DummyTreeModel>
    {
        public ReportInspectorModelType ModelType { get; private set; }

        public ReportingInspectorContainerNode(ReportInspectorModelType mType)
            :base(new DummyTreeModel())
        {
            this.ModelType = mType;
        }

        public override string Label
        {
            get
            {
                return this.ModelType.ToString();
            }
            // The value passed in is ignored, so the label always follows ModelType.
            protected set
            {
            }
        }
    }

    public class ReportInspectorContainerModel : InspectorContainerNodeModel
    {
        /// <summary>
        /// Both fixed nodes are created on the first read of Nodes and then reused, so every read
        /// returns the same two instances.
        /// </summary>
        private ISilverNodeModel dataSources;
        private ISilverNodeModel filters;

        public ReportInspectorContainerModel()
        {

        }

        public override ISilverNodeModel[] Nodes
        {
            get
            {
                if (dataSources == null) dataSources = new ReportingInspectorContainerNode(ReportInspectorModelType.DataSources);
                if (filters == null) filters = new ReportingInspectorContainerNode(ReportInspectorModelType.Filters);
                
                // Example: with three base nodes the array has five, with data sources at 0,
                // filters at 1 and the base nodes at 2 to 4.
                List<ISilverNodeModel> resultList = new List<ISilverNodeModel>();
                resultList.Add(dataSources);
                resultList.Add(filters);
                resultList.AddRange(base.Nodes);
                return resultList.ToArray();
            }
        }

        /// <summary>
        /// The index passed to the base is shifted up by two.
        /// </summary>
        protected override void OnNodeAdded(ISilverNodeModel node, int nodeIndex)
        {
            // A base node at index 0 is therefore reported at 2, its position after the two fixed
            // nodes.
            base.OnNodeAdded(node, nodeIndex + 2);
        }

        /// <summary>
        /// The same shift of two is applied when a node is removed as when one is added.
        /// </summary>
        protected override void OnNodeRemoved(ISilverNodeModel node, int nodeIndex)
        {
            base.OnNodeRemoved(node, nodeIndex + 2);
        }
    }

    public class ReportInspectorContainerNode : SilverNodeModelBase<ReportInspectorContainerModel>
    {
        public ReportInspectorContainerNode()
            : base(new ReportInspectorContainerModel())
        {

        }
    }
}
