/*
 * Builds one level of a flow-data tree on a background thread. The level starts with nodes for the
 * described element itself, from DataElementNodeHelper. It then adds the step's output data, or
 * the sub-data below dataPath, fetched from FlowEditServiceClient and sorted by display name. Each
 * of those items is wrapped in a FlowDataNodeModel that carries the same session, step, surface
 * and filter and an extended dot path. Initialize must run before Nodes returns anything; it
 * raises Initialized on success, or logs and raises InitializeError on failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Browser;

using NorbeTix.UI;
using NorbeTix.UI.Tree;
using NorbeTix.UI.Logging;

using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.Utilities.Data;
using DecisionsFramework.ServiceLayer.Utilities;

using DecisionsFramework.Design.Flow.Mapping;

namespace Welnotec.Designers.Forms.Toolbox
{
    public sealed class FlowDataTreeModel : ISilverTreeAsyncModel
    {
        #region Member Vars
        private DataDescription data;
        private string flowSessionId;
        private string flowStepId;
        private string dataPath;
        private Func<ISilverNodeModel, bool> filter;
        private SilverFormSurfaceBase surface;
        #endregion

        #region Constructor
        /// <summary>
        /// Only the session and step ids are validated; surface, data, dataPath and filter may be
        /// null here.
        /// </summary>
        public FlowDataTreeModel(SilverFormSurfaceBase surface, string flowSessionId, string flowStepId, string dataPath, DataDescription data, Func<ISilverNodeModel, bool> filter)
        {
            this.flowSessionId = flowSessionId;
            this.flowStepId = flowStepId;

            // Whitespace-only ids count as missing and throw ArgumentNullException, just like
            // null.
            if (string.IsNullOrWhiteSpace(this.flowSessionId)) throw new ArgumentNullException("flowSessionId");
            if (string.IsNullOrWhiteSpace(this.flowStepId)) throw new ArgumentNullException("flowStepId");

            this.surface = surface;
            this.data = data;
            this.dataPath = dataPath;
            this.filter = filter;
        }
        #endregion

        #region ISilverTreeAsyncModel
        private ISilverNodeModel[] nodes = null;
        private bool isInitialized = false;

        public void Initialize()
        {
            // A call on the UI thread restarts itself on a new thread and returns at once, so the
            // service calls never block the UI and both events are raised off the UI thread.
            if (SilverDispatcher.IsOnUIThread) { SilverDispatcher.StartThread(this.Initialize); return; }

            try
            {
                List<ISilverNodeModel> root = new List<ISilverNodeModel>();

                // This retrieves the root node for nodes contained in the tree
                root.AddRange(DataElementNodeHelper.CreateNodes(this.surface, this.dataPath, this.data) ?? new ISilverNodeModel[0]);
                
                
                // The sub data is retried recursively as the tree nodes are expanded
                FlowEditServiceClient client = new FlowEditServiceClient();
                DataDescription[] subData;

                // A blank dataPath means the top of the step's data, so the step's own
                // descriptions are fetched; otherwise only those under the path.
                if (string.IsNullOrWhiteSpace(dataPath))
                    subData = client.GetDataDescriptionsForStep(SilverServices.Context, this.flowSessionId, this.flowStepId, DataDescriptionType.Output | DataDescriptionType.Immediate);
                else
                    subData = client.GetSubDataDescriptionsForStep(SilverServices.Context, this.flowSessionId, this.flowStepId, this.dataPath, DataDescriptionType.Output | DataDescriptionType.Immediate);
               
                // Sorting happens only for service results, so helper-created nodes stay first in
                // their own order.
                if (subData != null)
                    subData = subData.OrderBy(d => d.DisplayName).ToArray();

                foreach (DataDescription d in (subData ?? new DataDescription[0]))
                {
                    // Child path is the parent path plus the item name, e.g. "Order" and
                    // "Customer" give "Order.Customer", while a null or blank path gives just
                    // "Customer".
                    string path = (this.dataPath ?? string.Empty).Trim();
                    if (path.Length > 0) path += ".";
                    path += d.Name;

                    root.Add(new FlowDataNodeModel(this.surface, this.flowSessionId, this.flowStepId, path, d, this.filter));
                }

                // ParentNode is applied here, so the owning node must set it before Initialize
                // runs; nodes is assigned only on success.
                this.nodes = root.SetParentNode(this.ParentNode).Filter(this.filter);
                this.isInitialized = true;

                if (this.Initialized != null) this.Initialized(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                // On failure nodes stays null and IsInitialized stays false, so Nodes keeps
                // returning an empty array.
                ex.LogFatal();
                if (this.InitializeError != null) this.InitializeError(this, new SilverTreeAsyncModelErrorArgs(ex));
            }
        }


        public event EventHandler Initialized;
        public event EventHandler<SilverTreeAsyncModelErrorArgs> InitializeError;

        public bool IsInitialized { get { return this.isInitialized; } }

        /// <summary>
        /// This is set when async data retrieval is complete.
        /// </summary>
        public ISilverNodeModel[] Nodes
        {
            get
            {
                // Returns an empty array rather than null before initialization or after a failed
                // one.
                return this.nodes ?? new ISilverNodeModel[0];
            }
        }

        public ISilverNodeModel ParentNode { get; set; }
        #endregion
    }
}
