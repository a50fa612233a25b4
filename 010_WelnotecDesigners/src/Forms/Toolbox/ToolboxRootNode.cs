/*
 * Builds the root of the toolbox tree. It extends ToolboxNodeModel loading with an optional flow
 * data node and a form data node, added when the surface has input data. It then keeps the form
 * data node in step with the surface's InputData by listening to PropertyChanged and raising
 * NodeAdded or NodeRemoved. The form data node is kept as the last node, and the add, remove and
 * dispose paths all check only the last element to find it. Dispose releases that node's
 * disposable children and unsubscribes from the surface.
 */
using System;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Tree;
using System.Collections.Generic;
using DecisionsFramework.Utilities;
using System.Linq;
using System.ComponentModel;

namespace Welnotec.Designers.Forms.Toolbox
{
    class ToolboxRootModel : ToolboxNodeModel, ISilverTreeDynamicModel, IDisposable
    {
        private bool addFlowData;
        private string flowSessionId;
        private string flowStepId;
        private SilverFormSurfaceBase surface;

        /// <summary>
        /// The flow session and step ids are checked only when addFlowData is true; then null or
        /// whitespace values throw ArgumentNullException.
        /// </summary>
        public ToolboxRootModel(string elementType, string currentFolderId, SilverFormSurfaceBase surface, bool addFlowData, string flowSessionId, string flowStepId, Func<ISilverNodeModel, bool> filter) :
            base(new string[0], currentFolderId, elementType, filter)
        {
            this.addFlowData = addFlowData;
            if (this.addFlowData)
            {
                this.flowSessionId = flowSessionId;
                if (string.IsNullOrWhiteSpace(this.flowSessionId))
                    throw new ArgumentNullException("flowSessionId");

                this.flowStepId = flowStepId;

                if (string.IsNullOrWhiteSpace(this.flowStepId))
                    throw new ArgumentNullException("flowStepId");
            }

            this.surface = surface;
        }

        protected override void InitializeAsync()
        {
            // The base call fills nodes with sorted categories and entries before the extra nodes
            // are appended.
            base.InitializeAsync();

            List<ISilverNodeModel> addnodes = new List<ISilverNodeModel>();

            // The flow data node is added before the form data node, so the form data node stays
            // last, which EnsureFormDataNode and RemoveFormDataNode rely on.
            if (this.addFlowData)
                addnodes.Add(new FlowDataNodeModel(this.surface, flowSessionId, flowStepId, filter));

            if (this.surface != null)
            {
                if (!this.surface.InputData.IsEmpty())
                    addnodes.Add(new FormDataRootNodeModel(this.surface, this.filter));

                // This handler is removed again in Dispose.
                surface.PropertyChanged += OnSurfacePropertyChanged;
            }
            // SetParentNode and Filter run again over the whole list, base nodes included.
            nodes = nodes.Concat(addnodes).SetParentNode(this.ParentNode).Filter(this.filter);
        }

        private void OnSurfacePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Events from any object other than this surface are ignored.
            if (sender != surface)
                return;
            
            if (e.PropertyName == "InputData")
            {
                if (!surface.InputData.IsEmpty())
                    EnsureFormDataNode();
                else 
                    RemoveFormDataNode();
            }
        }

        private void EnsureFormDataNode()
        {
            if (surface == null)
                return;
            // Only the last node is checked, so an existing form data node is not added a second
            // time.
            FormDataRootNodeModel formDataNodeModel = nodes == null ? null : nodes.LastOrDefault() as FormDataRootNodeModel;
            if (formDataNodeModel == null)
            {
                formDataNodeModel = new FormDataRootNodeModel(surface, filter);
                ISilverNodeModel[] addNodes = new[] { formDataNodeModel }.SetParentNode(this.ParentNode).Filter(this.filter);

                // If the filter rejects the new node, nothing is added and no event is raised.
                if (addNodes != null && addNodes.Length > 0)
                {
                    this.nodes = (this.nodes ?? new ISilverNodeModel[0]).Concat(addNodes).ToArray();
                    if (NodeAdded != null)
                        NodeAdded(this, new SilverTreeModelEventArgs(formDataNodeModel, nodes.Length - 1));
                }
            }
        }

        private void RemoveFormDataNode()
        {
            if (nodes != null)
            {
                FormDataRootNodeModel formDataRootModel = nodes.LastOrDefault() as FormDataRootNodeModel;
                if (formDataRootModel != null)
                {
                    // The event is raised before the array shrinks, with the node's current index;
                    // with five nodes that is 4, and nodes then keeps four.
                    if (NodeRemoved != null)
                        NodeRemoved(this, new SilverTreeModelEventArgs(formDataRootModel, nodes.Length - 1));

                    nodes = nodes.Take(nodes.Length - 1).ToArray();
                    // The removed node's children are disposed after it leaves the array.
                    if (formDataRootModel.Children is IDisposable)
                        (formDataRootModel.Children as IDisposable).Dispose();
                }
            }
        }
        public event SilverTreeModelEventHandler NodeAdded;

        public event SilverTreeModelEventHandler NodeRemoved;

        public void Dispose()
        {
            // As with removal, the form data node is looked for only in the last position.
            FormDataRootNodeModel formDataRootModel = nodes == null ? null : nodes.LastOrDefault() as FormDataRootNodeModel;
            if (formDataRootModel != null)
            {
                if(formDataRootModel.Children is IDisposable)
                    (formDataRootModel.Children as IDisposable).Dispose();
            }
            if (surface != null)
                surface.PropertyChanged -= OnSurfacePropertyChanged; 
        }
    }

    sealed class ToolboxRootNode : SilverNodeModelBase<ToolboxRootModel>
    {
        /// <summary>
        /// By default the root has no surface and no flow data node. Flow ids must be passed
        /// whenever addFlowData is true.
        /// </summary>
        public ToolboxRootNode(string elementType, string currentFolderId, SilverFormSurfaceBase surface = null, bool addFlowData = false, string flowSessionId = "", string flowStepId = "", Func<ISilverNodeModel, bool> filter = null)
            : base(new ToolboxRootModel(elementType, currentFolderId, surface, addFlowData, flowSessionId, flowStepId, filter))
        { 
        }
    }
}
