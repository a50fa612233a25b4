/*
 * Builds the component inspector tree for a flow designer. The root node wraps a steps model,
 * which starts with one node per component the designer returns and then follows the designer's
 * added and removed events, matching steps by step id. Each step node listens to its component's
 * PropertyChanged to keep its label current and detaches that handler when disposed. Every read of
 * Nodes puts the annotations node after the step nodes. Disposing the root disposes the steps
 * model, which unhooks from the designer and disposes every step node and the annotations tree.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using NorbeTix.UI.Tree;
using Welnotec.Designers.Common.Inspector;

namespace Welnotec.Designers.Flows {
    /// <summary>
    /// Root of the flow designer's component inspector: one node per step on the surface, then
    /// an "Annotations" node with one node per annotation.
    /// </summary>
    public sealed class ComponentInspectorRootNode : SilverNodeModelBase<ComponentInspectorStepsTree>, IDisposable {
        public ComponentInspectorRootNode(FlowDesignerContent designer) : base(new ComponentInspectorStepsTree(designer)) {
            this.Label = "Flow";
        }

        public void Dispose() {
            this.Model.Dispose();
        }
    }

    /// <summary>
    /// Keeps one node per step of the designer, following its component added and removed events;
    /// the annotations node comes last.
    /// </summary>
    public sealed class ComponentInspectorStepsTree : ISilverTreeDynamicModel, IDisposable {
        private FlowDesignerContent designer;
        private readonly List<ComponentInspectorNode> nodes = new List<ComponentInspectorNode>();
        private readonly ComponentInspectorAnnotationsNode annotationsNode;

        public event SilverTreeModelEventHandler NodeAdded;
        public event SilverTreeModelEventHandler NodeRemoved;

        public ComponentInspectorStepsTree(FlowDesignerContent designer) {
            if (designer == null) throw new ArgumentNullException("designer");
            this.designer = designer;
            this.annotationsNode = new ComponentInspectorAnnotationsNode(new ComponentInspectorAnnotationsTree(designer.annotationLayer));
            // A null result from GetComponents counts as no components. Steps that exist before
            // this constructor get nodes without NodeAdded being raised.
            foreach (FlowComponent component in designer.GetComponents() ?? new FlowComponent[0])
                this.nodes.Add(new ComponentInspectorNode(component));
            designer.FlowComponentAdded += this.OnComponentAdded;
            designer.FlowComponentRemoved += this.OnComponentRemoved;
        }

        private void OnComponentAdded(FlowComponent component) {
            // A second added event for a step id that already has a node is ignored, so each step
            // keeps exactly one node.
            if (this.nodes.Any(n => n.FlowComponentId == component.FlowStepId)) return;
            ComponentInspectorNode node = new ComponentInspectorNode(component);
            this.nodes.Add(node);
            // The index counts only step nodes, so a new step lands just before the annotations
            // node. For example, with three steps the new node gets index 3 and the annotations
            // node moves to 4.
            if (this.NodeAdded != null) this.NodeAdded(this, new SilverTreeModelEventArgs(node, this.nodes.Count - 1));
        }

        private void OnComponentRemoved(FlowComponent component) {
            // Removal matches by step id, not by component reference; an id with no node is
            // ignored.
            int index = this.nodes.FindIndex(n => n.FlowComponentId == component.FlowStepId);
            if (index < 0) return;
            ComponentInspectorNode node = this.nodes[index];
            this.nodes.RemoveAt(index);
            // The node is disposed before NodeRemoved is raised, so listeners get a node that no
            // longer follows its label. The index is the position the node had.
            node.Dispose();
            if (this.NodeRemoved != null) this.NodeRemoved(this, new SilverTreeModelEventArgs(node, index));
        }

        public ISilverNodeModel[] Nodes {
            // A new array is built on every read, so changing it does not change the model.
            get { return this.nodes.Cast<ISilverNodeModel>().Concat(new ISilverNodeModel[] { this.annotationsNode }).ToArray(); }
        }

        public void Dispose() {
            // A null designer marks the model as disposed, so a second Dispose call does nothing.
            if (this.designer == null) return;
            this.designer.FlowComponentAdded -= this.OnComponentAdded;
            this.designer.FlowComponentRemoved -= this.OnComponentRemoved;
            this.designer = null;
            foreach (ComponentInspectorNode node in this.nodes) node.Dispose();
            // The annotations tree is reached through its node's Model and disposed there.
            this.annotationsNode.Model.Dispose();
        }
    }

    /// <summary>The node of one step; its label follows the step's name.</summary>
    public sealed class ComponentInspectorNode : SilverNodeModelBase<DummyTreeModel>, IInspectorSearchableNode, IDisposable {
        private readonly FlowComponent component;

        public ComponentInspectorNode(FlowComponent component) : base(new DummyTreeModel()) {
            if (component == null) throw new ArgumentNullException("component");
            this.component = component;
            this.component.PropertyChanged += this.OnComponentPropertyChanged;
            this.Label = component.Label;
        }

        public string FlowComponentId {
            get { return this.component.FlowStepId; }
        }

        private void OnComponentPropertyChanged(object sender, PropertyChangedEventArgs e) {
            if (e.PropertyName == "Label") this.Label = this.component.Label;
        }

        /// <summary>Case is ignored; an empty search matches every step.</summary>
        public bool IsMatch(string searchString) {
            return (this.component.Label ?? string.Empty).ToLowerInvariant().Contains((searchString ?? string.Empty).ToLowerInvariant());
        }

        public ISilverNodeModel Clone() {
            return new ComponentInspectorNode(this.component);
        }

        public void Dispose() {
            this.component.PropertyChanged -= this.OnComponentPropertyChanged;
        }
    }

    /// <summary>Groups the annotation nodes under "Annotations".</summary>
    public sealed class ComponentInspectorAnnotationsNode : SilverNodeModelBase<ComponentInspectorAnnotationsTree> {
        public ComponentInspectorAnnotationsNode(ComponentInspectorAnnotationsTree tree) : base(tree) {
            this.Label = "Annotations";
        }
    }
}
