/*
 * Loads the child nodes under one point of a flow step's output data on a background thread and
 * reports the outcome through events. Initialize starts LoadNodes at most once. LoadNodes asks
 * FlowEditServiceClient for top-level descriptions when the path is empty, or for sub-descriptions
 * under the dotted path otherwise. It wraps each result as a CreateRuleDataModelNode with the path
 * extended by that item's name, stores them for Nodes, and raises Initialized through
 * SilverDispatcher.Send.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeTix.UI;
using NorbeTix.UI.Logging;
using NorbeTix.UI.Tree;
using DecisionsFramework;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.SL;
using DecisionsFramework.Utilities.Data;

namespace Welnotec.Designers.Flows.Editors
{
    public sealed class CreateRuleDataModelTree : ISilverTreeAsyncModel
    {
        private string[] path;
        private string flowSessionId;
        private string flowStepId;
        
        public CreateRuleDataModelTree(string flowSessionId, string flowStepId, string[] path, DataDescription data)
        {
            this.path = path;
            this.flowSessionId = flowSessionId;
            this.flowStepId = flowStepId;
            // Items without readable sub-elements are leaves. Marking them initialized up front
            // means Initialize never calls the service for them.
            if (data != null && !data.HasReadableSubElements)
            {
                initialized = true;
            }
        }

        public void Initialize()
        {
            // Null means never started, false means loading or failed, and true means done.
            // Repeated calls, and calls after a failed load, therefore start no second load.
            if (initialized.HasValue) return;
            initialized = false;
            SilverDispatcher.StartSafeThread(LoadNodes);
        }

        #region #################################################### Initializing ##########################################################

        public event EventHandler Initialized;
        public event EventHandler<SilverTreeAsyncModelErrorArgs> InitializeError;
        private bool? initialized = null;

        private ISilverNodeModel[] nodes = null;
        
        private void LoadNodes()
        {
            try
            {
                FlowEditServiceClient service = new FlowEditServiceClient();
                DataDescription[] nodes = null;
                // For example, path ["Order","Customer"] is queried as "Order.Customer". A
                // returned item named "Name" becomes a child with path
                // ["Order","Customer","Name"].
                if (path == null || path.Length == 0) nodes = service.GetDataDescriptionsForStep(SilverServices.Context, flowSessionId, flowStepId, DataDescriptionType.OutputData);
                else nodes = service.GetSubDataDescriptionsForStep(SilverServices.Context, flowSessionId, flowStepId, string.Join(".", path), DataDescriptionType.OutputData);

                List<ISilverNodeModel> nodeModels = new List<ISilverNodeModel>();
                foreach (DataDescription d in nodes ?? new DataDescription[0])
                {
                    nodeModels.Add(new CreateRuleDataModelNode(flowSessionId, flowStepId, (path ?? new string[0]).Concat(new string[] { d.Name }).ToArray(), d));
                }

                this.nodes = nodeModels.ToArray();
                initialized = true;
                if (Initialized != null) SilverDispatcher.Send(t => t.Initialized(t, EventArgs.Empty), this);
            }
            catch (Exception e)
            {
                // On failure, nodes stays unset and initialized stays false, so IsInitialized
                // reports false and Nodes is empty.
                if (InitializeError != null) SilverDispatcher.Send((t, x) => t.InitializeError(t, new SilverTreeAsyncModelErrorArgs(x)), this, e);
            }
        }

        public bool IsInitialized
        {
            get { return initialized ?? false; }
        }

        #endregion

        #region ################################################ ISilverTreeModel Members ######################################################

        public ISilverNodeModel[] Nodes
        {
            get 
            {
                // Returns an empty array until a load finishes, so callers never receive null.
                return nodes ?? new ISilverNodeModel[0];
            }
        }

        #endregion
    }
}
