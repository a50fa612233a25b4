/*
 * Mirrors an annotation layer as a flat tree model for the component inspector. The tree
 * subscribes to the layer's add, update and remove events and keeps an observable list holding one
 * node per annotation. It re-raises that list's change notifications as NodeAdded and NodeRemoved,
 * passing each node and its index. Each node watches its annotation's PropertyChanged to keep its
 * label in step with the name, and answers case-insensitive substring searches.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using DecisionsFramework.Design.Flow.Annotations;
using NorbeTix.UI.Tree;
using Welnotec.Designers.Common.Inspector;
using Welnotec.Designers.Flows.AnnotationViews;

namespace Welnotec.Designers.Flows {
    public sealed class ComponentInspectorAnnotationsTree : ISilverTreeDynamicModel, IDisposable {
        // fields
        private AnnotationLayer annotations;
        /// <summary>
        /// Node order follows the order in which annotations were added, and the indices passed in
        /// NodeAdded and NodeRemoved are positions in this list.
        /// </summary>
        private ObservableCollection<ComponentInspectorAnnotationNode> nodes;
        // events
        public event SilverTreeModelEventHandler NodeAdded;
        public event SilverTreeModelEventHandler NodeRemoved;

        // constructors
        ~ComponentInspectorAnnotationsTree() {
            // Dispose(false) runs the same unhooking as Dispose(true), because isDisposing is
            // never checked.
            this.Dispose(false);
        }
        public ComponentInspectorAnnotationsTree(AnnotationLayer annotations){
            if (annotations == null) throw new ArgumentNullException("annotations");
            
            this.annotations = annotations;

            this.nodes = new ObservableCollection<ComponentInspectorAnnotationNode>();
            // No outside handler can be attached to NodeAdded before the constructor returns, so
            // the seeding below raises no NodeAdded events.
            this.nodes.CollectionChanged += new NotifyCollectionChangedEventHandler(this.OnNodesCollectionChanged);
            
            this.annotations.AnnotationAdded   += new Action<FlowAnnotation>(this.OnAnnotationAdded);
            this.annotations.AnnotationUpdated += new Action<FlowAnnotation>(this.OnAnnotationUpdated);
            this.annotations.AnnotationRemoved += new Action<FlowAnnotation>(this.OnAnnotationRemoved);
            // Seeds one node per annotation already in the layer, using the same path as a live
            // add.
            foreach (IAnnotationView annotation in annotations.Annotations) this.OnAnnotationAdded(annotation.Annotation);
        }

        // subscribers  --------------------------------------------------
        private void OnAnnotationAdded(FlowAnnotation annotation) {
            this.nodes.Add(new ComponentInspectorAnnotationNode(annotation));
        }
        private void OnAnnotationUpdated(FlowAnnotation annotation) {
            for (int i = 0; i < this.nodes.Count; i++) {
                ComponentInspectorAnnotationNode node = this.nodes[i];
                // Nodes are matched by annotation Id, so every node sharing that Id is updated,
                // not just the first.
                if (node.FlowAnnotationId == annotation.Id) {
                    node.Updated(annotation);
                }
            }
        }
        private void OnAnnotationRemoved(FlowAnnotation annotation) {
            for (int i = 0; i < this.nodes.Count; i++) {
                ComponentInspectorAnnotationNode node = this.nodes[i];
                if (node.FlowAnnotationId == annotation.Id) {
                    // Decrementing i keeps the loop on the same index after removal. For example,
                    // with nodes [A, A, B] and A removed, i goes 0 to -1 to 0, so the second A is
                    // also checked and removed.
                    this.nodes.RemoveAt(i--);
                }
            }
        }

        // cleanup  ------------------------------------------------------
        public void Dispose() {
            this.Dispose(true);
        }
        private void Dispose(bool isDisposing) {
            if (this.annotations != null) {
                // Unsubscribing with a fresh delegate works because delegates compare equal when
                // they have the same target and method.
                this.annotations.AnnotationAdded   -= new Action<FlowAnnotation>(this.OnAnnotationAdded);
                this.annotations.AnnotationUpdated -= new Action<FlowAnnotation>(this.OnAnnotationUpdated);
                this.annotations.AnnotationRemoved -= new Action<FlowAnnotation>(this.OnAnnotationRemoved);
                // Clearing the reference makes a second Dispose, or the finalizer after Dispose,
                // do nothing.
                this.annotations = null;
            }
        }

        // properties  ---------------------------------------------------
        public ISilverNodeModel[] Nodes {
            // Returns a new array on each call, so callers get a snapshot and cannot change the
            // list.
            get { return this.nodes == null ? new ISilverNodeModel[] { } : this.nodes.ToArray(); }
        }

        // events  -------------------------------------------------------
        private void OnNodesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            // Only Add and Remove are forwarded, so Replace, Move and Reset raise nothing. Each
            // item's index is the starting index plus its offset; a single add to three existing
            // nodes reports index 3.
            if (e.Action == NotifyCollectionChangedAction.Add && this.NodeAdded != null && e.NewItems != null) {
                for (int i = 0; i < e.NewItems.Count; i++) {
                    this.NodeAdded(this, new SilverTreeModelEventArgs((ISilverNodeModel)e.NewItems[i], e.NewStartingIndex + i));
                }
            } else if (e.Action == NotifyCollectionChangedAction.Remove && this.NodeRemoved != null && e.OldItems != null) {
                for (int i = 0; i < e.OldItems.Count; i++) {
                    this.NodeRemoved(this, new SilverTreeModelEventArgs((ISilverNodeModel)e.OldItems[i], e.OldStartingIndex + i));
                }
            }
        }
    }
    public sealed class ComponentInspectorAnnotationNode : SilverNodeModelBase<DummyTreeModel>, IInspectorSearchableNode {
        // fields
        private FlowAnnotation annotation;

        // properties
        public string FlowAnnotationId {
            // Yields an empty string only when Updated has been given null.
            get { return this.annotation != null ? this.annotation.Id : string.Empty; }
        }

        // constructors
        public ComponentInspectorAnnotationNode(FlowAnnotation annotation) : base(new DummyTreeModel()) {
            if (annotation == null) throw new ArgumentNullException("annotation");
            
            this.annotation = annotation;
            this.annotation.PropertyChanged += new PropertyChangedEventHandler(this.OnAnnotationPropertyChanged);
            this.UpdateName();
        }


        // subscribers  --------------------------------------------------
        private void OnAnnotationPropertyChanged(object sender, PropertyChangedEventArgs e) {
            // Only changes to Name relabel the node; other property changes are ignored.
            if (this.annotation != null  && e.PropertyName == "Name") {
                this.UpdateName();
            }
        }

        private void UpdateName() {
            // A null or empty name shows as "n/a".
            this.Label = string.IsNullOrEmpty(this.annotation.Name) ? "n/a" : this.annotation.Name;
        }

        // IInspectorSearchableNode  -------------------------------------
        public bool IsMatch(string searchString) {
            // A null or empty search string matches every node, because every string contains the
            // empty string.
            return (this.annotation.Name ?? string.Empty).ToLowerInvariant().Contains((searchString??string.Empty).ToLowerInvariant());
        }

        // ISilverNodeModel  ---------------------------------------------
        public ISilverNodeModel Clone() {
            // The clone wraps the same annotation and adds its own PropertyChanged subscription.
            return new ComponentInspectorAnnotationNode(annotation);
        }

        // interface  ----------------------------------------------------
        internal void Updated(FlowAnnotation annotation) {
            // Moves the PropertyChanged subscription from the old annotation to the new one, so
            // events from the replaced annotation no longer relabel this node.
            if (this.annotation != null) this.annotation.PropertyChanged -= new PropertyChangedEventHandler(this.OnAnnotationPropertyChanged);
            this.annotation = annotation;
            if (this.annotation != null) this.annotation.PropertyChanged += new PropertyChangedEventHandler(this.OnAnnotationPropertyChanged);
            this.UpdateName();
        }
    }
}
